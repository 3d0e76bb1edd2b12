/*
 * Builds the board-message conditions at app start from the configured set name and hands them out
 * through GetConditions, so callers should ask only after AtStartApp has run.
 */
using UnityEngine;
using System;
using Jalbelio.Framework;
using Jalbelio.Framework.Modules;
using Jalbelio;
using Jalbelio.BoardMessages;

[Serializable]
public class BoardMessagesMHModule : MHModule {

    /// <summary>
    /// Holds null until AtStartApp assigns it.
    /// </summary>
    IBoardMessagesConditions conditions;

    public MHModuleProperty conditions_set_name = new MHModuleProperty("conditions_set_name", "default");
    public MHModuleProperty time_between_messages = new MHModuleProperty("time_between_messages", 3);
    public MHModuleProperty has_sounds = new MHModuleProperty("has_sounds", true);

    public override void AtStartApp ()
    {
        switch (conditions_set_name.AsString)
        {
            case "default":
                // The sound flag is read once here, so later changes to has_sounds don't reach
                // this conditions object.
                conditions = new DefaultBoardMessagesConditions(has_sounds.AsBool);
                break;
            default:
                // Any other set name, including one differing only in case, stops startup.
                throw new UnityException("Unknown board message conditions!");
        }
    }

    public IBoardMessagesConditions GetConditions ()
    {
        return conditions;
    }

}

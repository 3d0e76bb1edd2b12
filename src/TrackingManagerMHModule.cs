/*
 * Builds one tracking manager at app start, choosing its class from the tracking_manager_type
 * property (which defaults to "default"), and logs the chosen type in debug builds.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalbelio.Framework.Modules;
using Jalbelio.VersusSolitaire;
using Jalbelio.Tower;
using Jalbelio.SinglePlayer;

[System.Serializable]
public class TrackingManagerMHModule : MHModule {
	private TrackingManager trackingManager;
	
	private static Dictionary<string, int> keyCounts;
	
	public MHModuleProperty tracking_manager_type = new MHModuleProperty ("tracking_manager_type", "default");
    
	public TrackingManagerMHModule ()
	{
	}

	public override void AtStartApp()
    {
		// The match is exact and case-sensitive, so any value other than the four listed throws
		// instead of leaving trackingManager null.
		switch(tracking_manager_type.AsString)
		{
			case "default" : 
				trackingManager = new TrackingManager();
				break;
			case "versus" : 
				trackingManager = new TrackingManagerVersus();
			break;
			case "single_player" : 
				trackingManager = new TrackingManagerSinglePlayer();
			break;
			case "tower":
				trackingManager = new TrackingManagerTower();
			break;
			default :
				throw new UnityException("Tracking Manager MHModule at start, unknown tracking manager type!");
		}
		
		if(Debug.isDebugBuild)
		{
			// The runtime type is logged, so the subclass actually chosen is shown.
			UnityEngine.Debug.Log("Loaded TrackingManager of type " + trackingManager.GetType().ToString());
		}
	}
}

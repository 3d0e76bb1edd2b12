/*
 * Holds the project-wide settings asset: the bundle, project code and platform it belongs to, plus
 * analytics, app naming, leaderboard, scripting-symbol and port values. Every property setter
 * calls RejectChange before writing, so these values are fixed in play mode. Two helper methods
 * supply a Facebook app id and a project-platform label.
 */
using UnityEngine;
using System;
using Facebook.Unity;


public class ConfigMain : ConfigBase
{
    /// <summary>
    /// configBundle, projectCode and projectUnityPlatform are public fields, so unlike the
    /// properties below they can be changed in play mode without any check.
    /// </summary>
    public ConfigManager.ConfigBundles configBundle;

    public ProjectList.ProjectCode projectCode;

    public RuntimePlatform projectUnityPlatform;



    // Analytics
    [SerializeField]
    protected int mhanalytics_send_interval = 30;

    [SerializeField]
    protected string mhanalytics_code = "dev";


    [SerializeField]
    protected int default_screen_to_start = -1; //@we do not know

   
    //AppHelper
    [SerializeField]
    protected string app_name = "Solitaire";

    [SerializeField]
    protected string bundle_identifier = string.Empty;

    //Leaderboard
    [SerializeField]
    protected string leaderboard_game = "editor"; //game ID


    //NEW, Unity Related . ProjectSettings - PlayerSettings
    [SerializeField]
    protected string unity_scripting_symbols = string.Empty; //added from ProjectSettings.asset

    //port we need to use for release console pro
    [SerializeField]
    protected int console_pro_remote_server_port = 51000;

    [SerializeField]
    protected int android_minimum_dp = 0;

    #region SETTERS_GETTERS

    public int Mhanalytics_send_interval { get { return mhanalytics_send_interval; } set { RejectChange(); mhanalytics_send_interval = value; } }
    public string Mhanalytics_code { get { return mhanalytics_code; } set { RejectChange(); mhanalytics_code = value; } }


    public int Default_screen_to_start { get { return default_screen_to_start; } set { RejectChange(); default_screen_to_start = value; } }

    public string App_name { get { return app_name; } set { RejectChange(); app_name = value; } }

    public string Bundle_identifier { get { return bundle_identifier; } set { RejectChange(); bundle_identifier = value; } }




    public string Leaderboard_game { get { return leaderboard_game; } set { RejectChange(); leaderboard_game = value; } }



    public string Unity_scripting_symbols { get { return unity_scripting_symbols; } set { RejectChange(); unity_scripting_symbols = value; } }

    public int Console_pro_remote_server_port { get { return console_pro_remote_server_port; } set { RejectChange(); console_pro_remote_server_port = value; } }


    public int Android_minimum_dp { get { return android_minimum_dp; } set { RejectChange(); android_minimum_dp = value; } }
    #endregion




    public string GetFacebookId()
    {
        // Read from the Facebook SDK's FacebookSettings rather than from a field of this asset.
        return FacebookSettings.AppId;

    }

    public string GetProjectAndPlatform()
    {
        // Joins the enum names with an underscore and lowercases the result; with
        // projectUnityPlatform set to RuntimePlatform.IPhonePlayer, the label ends in
        // "_iphoneplayer".
        return string.Concat(projectCode, "_", projectUnityPlatform).ToLower();
    }













}

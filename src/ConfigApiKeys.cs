/*
 * Holds service keys and identifiers as serialized strings on a Unity ScriptableObject asset,
 * split into a server group and an app group. Each property returns its field and, on assignment,
 * first calls the base RejectChange, so values can be changed only outside play mode.
 */
using UnityEngine;


public class ConfigApiKeys : ConfigBase
{
    #region Server_API_KEY
    /// <summary>
    /// Every field defaults to an empty string, so an asset whose value was never filled in yields
    /// "" rather than null.
    /// </summary>
    [SerializeField]
    protected string bugsnag_api = string.Empty;
    [SerializeField]
    protected string grow_mobile_key = string.Empty;
    [SerializeField]
    protected string grow_mobile_secret = string.Empty;
    [SerializeField]
    protected string mobile_app_track_advertiser_id = string.Empty;
    [SerializeField]
    protected string mobile_app_track_conversion_key = string.Empty;
    #endregion


    #region APP_API_KEY
    [SerializeField]
    protected string google_analytics_code = string.Empty;
    [SerializeField]
    protected string app_lovin_sdk_key = string.Empty;
    [SerializeField]
    protected string loggly = string.Empty;
    [SerializeField]
    protected string gpgs_app_id = string.Empty;
    #endregion


    #region SETTERS_GETTERS
    /// <summary>
    /// RejectChange runs before the assignment, so in play mode it throws and the field keeps its
    /// old value; the same holds for every setter below.
    /// </summary>
    public string Bugsnag_api { get { return bugsnag_api; } set { RejectChange(); bugsnag_api = value; } }

    public string Grow_mobile_key { get { return grow_mobile_key; } set { RejectChange(); grow_mobile_key = value; } }

    public string Grow_mobile_secret { get { return grow_mobile_secret; } set { RejectChange(); grow_mobile_secret = value; } }

    public string Mobile_app_track_advertiser_id { get { return mobile_app_track_advertiser_id; } set { RejectChange(); mobile_app_track_advertiser_id = value; } }

    public string Mobile_app_track_conversion_key { get { return mobile_app_track_conversion_key; } set { RejectChange(); mobile_app_track_conversion_key = value; } }


    public string Google_analytics_code { get { return google_analytics_code; } set { RejectChange(); google_analytics_code = value; } }

    public string App_lovin_sdk_key { get { return app_lovin_sdk_key; } set { RejectChange(); app_lovin_sdk_key = value; } }

    public string Loggly { get { return loggly; } set { RejectChange(); loggly = value; } }

    public string Gpgs_app_id { get { return gpgs_app_id; } set { RejectChange(); gpgs_app_id = value; } }


    #endregion



}

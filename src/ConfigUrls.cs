/*
 * Holds CDN and error-reporting address strings, and forwards three base addresses to a separate
 * ConfigBaseUrls asset that is loaded lazily from Resources.
 */
using UnityEngine;


public class ConfigUrls : ConfigBase
{
    private ConfigBaseUrls _configBaseUrls;

    [SerializeField]
    protected string cdn_base = string.Empty;



    [SerializeField]
    protected string nagging_cdn_path = string.Empty;



    [SerializeField]
    protected string loggly_errors = string.Empty;

    #region SETTERS_GETTERS

    public string Cdn_base { get { return cdn_base; } set { RejectChange(); cdn_base = value; } }

    public string Nagging_cdn_path { get { return nagging_cdn_path; } set { RejectChange(); nagging_cdn_path = value; } }

    public ConfigBaseUrls configBaseUrls
    {
        get
        {


            // A failed load leaves the field null and returns null, and the next access tries
            // Resources.Load again. The setter can swap in another asset directly.
            if (_configBaseUrls == null)
            {

                //won;t crash if does not load
                _configBaseUrls = Resources.Load("ConfigBaseUrls") as ConfigBaseUrls;

            }

            return _configBaseUrls;
        }

        set
        {
            _configBaseUrls = value;



        }
    }

    /// <summary>
    /// These forwarding setters ignore the value and skip RejectChange, so writes never reach
    /// ConfigBaseUrls.
    /// </summary>
    public string Mhanalytics_base { get { return configBaseUrls.Mhanalytics_base; } set { } }

    public string Xpromo_base { get { return configBaseUrls.Xpromo_base; } set { } }

    public string Mhapi_base { get { return configBaseUrls.Mhapi_base; } set { } }



    public string Loggly_errors { get { return loggly_errors; } set { RejectChange(); loggly_errors = value; } }

    #endregion

}

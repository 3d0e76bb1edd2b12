/*
 * Holds three base address strings plus a configType selector. The string properties use the base
 * guard that throws on writes during play mode, while configType is a plain public field without
 * that guard.
 */
using UnityEngine;


public class ConfigBaseUrls : ConfigBase
{
    public ConfigManager.ConfigUrlsType configType;

    //Analytics_API_URLS
    [SerializeField]
    protected string mhanalytics_base = string.Empty;

    [SerializeField]
    protected string xpromo_base = string.Empty;

    [SerializeField]
    protected string mhapi_base = string.Empty;


    public string Mhanalytics_base { get { return mhanalytics_base; } set { RejectChange(); mhanalytics_base = value; } }

    public string Xpromo_base { get { return xpromo_base; } set { RejectChange(); xpromo_base = value; } }

    public string Mhapi_base { get { return mhapi_base; } set { RejectChange(); mhapi_base = value; } }
}

using UnityEngine;
using System;

/// <summary>
/// Version parts, combined as major.minor.build.
/// </summary>
public class ConfigVersion : ConfigBase
{
    //# in details we build from major android version code

    [SerializeField]
    protected int major = 0;

    [SerializeField]
    protected int minor = 0;


    //! this is here for debug purpose. we have codebuild in JenkinsConfig which gets real build nr
    [HideInInspector]
    [SerializeField]
    private string build = "local";

    [SerializeField]
    [HideInInspector]
    protected int android_bundle_version_code = 0;

    [SerializeField]
    [HideInInspector]
    protected string bundle_version_debug = "local"; //build, Save last commit id when build is done

    #region SETTERS_GETTERS

    public int Major { get { return major; } set { RejectChange(); major = value; } }

    public int Minor { get { return minor; } set { RejectChange(); minor = value; } }

    public int Android_bundle_version_code { get { return android_bundle_version_code; } set { RejectChange(); android_bundle_version_code = value; } }

    public string GetFullVersion()
    {
        // Example: major 2, minor 5, build "local" gives "2.5.local".
        return major.ToString() + '.' + minor.ToString() + '.' + build;
    }

    public System.Version GetFullVersionParsed()
    {
        try
        {
            // System.Version accepts only numeric parts, so a non-numeric build string such as
            // "local" lands in the catch.
            return new System.Version(GetFullVersion());
        }
        catch (Exception ex)
        {
            //fallback if this is in debug build.
            if (Debug.isDebugBuild == false)
            {
                // Release builds treat an unparsable version as fatal.
                throw new UnityException("App version could not be parsed! " + ex.Message);
            }
            else
            {
                // Debug builds get a fixed fallback version instead.
                return new System.Version("1.27.0.0");
            }

        }
    }

    public int GetIntVersion()
    {

        int outparse = 0;
        // Strips the dots and parses the rest. Example: "1.27.345" gives 127345. A non-numeric
        // build leaves the result at 0.
        int.TryParse(GetFullVersion().Replace(".", string.Empty), out outparse);
        return outparse; //this is used in debug tools too

    }
        
    public void SetBuildVersion(string version) { RejectChange(); build = version; }

    public void SetLastCommit(string text) { RejectChange(); bundle_version_debug = text; }

    public string GetLastCommit() { return bundle_version_debug; }
    #endregion

}

/*
 * Gives static, lazily loaded access to each config asset and declares the enums that name config
 * kinds, URL environments and project bundles. Each accessor loads its asset from Resources by a
 * fixed name on first use and caches it in a static field. It throws a UnityException if the load
 * fails, so a missing asset shows up at first access rather than at startup. The analytics setup
 * method reads the key, main and version configs through these accessors and then starts the
 * tracker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalbelio.Base;
using Facebook.Unity;

public class ConfigManager : MHModel
{
    public enum ConfigUrlsType
    {
        Andrei,
        Staging,
        Live
    }


    public enum ProjectSettings { ProjectSettings, }

    /// <summary>
    /// Member names double as the asset names that the accessors pass to Resources.Load, so
    /// renaming a member means renaming its asset.
    /// </summary>
    public enum Configs
    {
        ConfigMain,
        ConfigApiKeys,
        ConfigUrls,
        ConfigStore
    };


    //! This should always contains all the projects (scene id) as string.
    public enum ConfigBundles
    {
        /// <summary>
        /// Values are explicit because Unity serializes enum fields such as ConfigMain.configBundle
        /// as integers; renumbering or reordering would make stored assets point at a different
        /// bundle.
        /// </summary>
        DEV_CHA1 = 0,
        CHA1_AND = 1,
        CHA1_IOS = 2,
        CAT1_AND = 3,
        CAT1_IOS = 4,
        DEV_CAT1 = 5,
        DEV_VER1 = 6,
        VER1_AND = 7,
        VER1_IOS = 8,
        CAT1_OSTV = 9,
        DEV_ZEN1 = 10,
        ZEN1_AND = 11,
        ZEN1_IOS = 12,
        DEV_CHA1_IOS = 13,
        DEV_CAT1_IOS = 14,
        DEV_CAT1_OSTV = 15,
        DEV_ZEN1_WEB = 16,
        ZEN1_WEB = 17,
        DEV_DLS1 = 18,
        DEV_DLS1_IOS = 19,
        DLS1_AND = 20,
        DLS1_IOS = 21,
        DEV_ZEN1_IOS = 22,
        DEV_TOW1 = 23,
        DEV_TOW1_IOS = 24,
        TOW1_AND = 25,
        TOW1_IOS = 26,
        DEV_SIM1 = 27,
        DEV_SIM1_IOS = 28,
        SIM1_AND = 29,
        SIM1_IOS = 30,
    }

    //we can found the value of this in each environment with the Editor (EditorSetProject)

    public static ConfigBundles defaultProject = ConfigBundles.DEV_CHA1;



    /// <summary>
    /// Strings containing {0} are composite-format patterns whose placeholder takes a file or
    /// folder name.
    /// </summary>
    protected static string ConfigsCurrentPath = "Assets/Config/Resources";
    protected static string ConfigsPaths = "Assets/FrameworkBuild/Configs/{0}"; //store all config in string, will need to be exapneded in the real path. temporary

    protected static string ConfigUrlsPaths = "Assets/FrameworkBuild/ConfigUrls/{0}";

    protected static string ProjectsSettingsCurrentPath = "ProjectSettings";
    protected static string ProjectSettingsPaths = "Assets/FrameworkBuild/ProjectSettings/{0}";


    /// <summary>
    /// Maps a file name to the folder that currently holds it, for example "AndroidManifest.xml" to
    /// its folder under Assets/Plugins/Android.
    /// </summary>
    protected static Dictionary<string, string> miscConfigsCurrentPaths = new Dictionary<string, string> {
        {"FacebookSettings.asset", "Assets/FacebookSDK/SDK/Resources"},{"SoomlaEditorScript.asset", "Assets/Soomla/Resources"},{"AndroidManifest.xml", "Assets/Plugins/Android/OpenCoding"}}; // should point to current file assets. used to copy the originals

    protected static string miscConfigsDbPaths = "Assets/FrameworkBuild/3rdparty/{0}"; //store all config in string, will need to be exapneded in the real path. temporary


    /// <summary>
    /// Null means no project is set; the nullable type keeps "none" distinct from DEV_CHA1, whose
    /// value is 0.
    /// </summary>
    protected static ConfigBundles? waitForRefreshAfterProject = null;
    protected static UnityEngine.Events.UnityAction waitForRefreshAfterProjectCallback = null;

    protected static ConfigMain configMain;
    protected static ConfigApiKeys configApiKeys;
    protected static ConfigUrls configUrls;
    protected static ConfigStore configStore;
    protected static ConfigVersion configVersion; //special case - never loads from asset bundle

    //@see http://docs.unity3d.com/ScriptReference/Resources.Load.html
    public static ConfigMain ConfigMain
    {
        get
        {
            // Unity's overloaded == also treats a destroyed asset as null, so the cache reloads
            // after destruction; otherwise a successful load happens once while the static field
            // holds it.
            if (configMain == null)
            {
                configMain = Resources.Load(Configs.ConfigMain.ToString()) as ConfigMain;
                if (configMain == null)
                {
                    throw new UnityException("Config " + Configs.ConfigMain.ToString() + " missing from build");
                }
            }
            return configMain;
        }
    }

    public static ConfigApiKeys ConfigApiKeys
    {
        get
        {
            if (configApiKeys == null)
            {
                configApiKeys = Resources.Load(Configs.ConfigApiKeys.ToString()) as ConfigApiKeys;
                if (configApiKeys == null)
                {
                    throw new UnityException("Config " + Configs.ConfigApiKeys.ToString() + " missing from build");
                }
            }
            return configApiKeys;
        }
    }

    public static ConfigUrls ConfigUrls
    {
        get
        {
            if (configUrls == null)
            {
                configUrls = Resources.Load(Configs.ConfigUrls.ToString()) as ConfigUrls;
                if (configUrls == null)
                {
                    throw new UnityException("Config " + Configs.ConfigUrls.ToString() + " missing from build");
                }
            }
            return configUrls;
        }
    }

    public static ConfigStore ConfigStore
    {
        get
        {
            if (configStore == null)
            {
                configStore = Resources.Load(Configs.ConfigStore.ToString()) as ConfigStore;
                if (configStore == null)
                {
                    throw new UnityException("Config " + Configs.ConfigStore.ToString() + " missing from build");
                }
            }
            return configStore;
        }
    }

    public static ConfigVersion ConfigVersion
    {
        get
        {
            if (configVersion == null)
            {
                // ConfigVersion is not a member of Configs, so its resource name is written as a
                // literal here.
                configVersion = Resources.Load("ConfigVersion") as ConfigVersion;
                if (configVersion == null)
                {
                    throw new UnityException("Config ConfigVersion missing from build");
                }
            }
            return configVersion;
        }
    }


    public static string GetAlraVexPath()
    {
        // Cuts Application.dataPath at its last slash and appends one, dropping the final folder:
        // "/home/p/Assets" becomes "/home/p/".
        return Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/")) + "/";
    }



    public static void LoadGoogleAnalyticsSettingsForCurrentProject(GoogleAnalyticsV4 ga)
    {
        // The null check comes first, so no config asset is loaded when the tracker is missing.
        if (ga == null)
        {
            throw new UnityException("Cannot find Google Analytics in MHManagersTournament to set version,bundle and tracking code.");
        }

        // One tracking code serves all three platforms. Each accessor used here may load its asset
        // on first use and throw if the asset is absent.
        ga.androidTrackingCode = ConfigApiKeys.Google_analytics_code;
        ga.IOSTrackingCode = ConfigApiKeys.Google_analytics_code;
        ga.otherTrackingCode = ConfigApiKeys.Google_analytics_code;
        ga.productName = ConfigMain.App_name;
        ga.bundleIdentifier = ConfigMain.Bundle_identifier;
        // With major 1, minor 27 and build "local", the version is "1.27.local".
        ga.bundleVersion = ConfigVersion.GetFullVersion();
        ga.sendLaunchEvent = true;
        // Every field is assigned before CustomAwake is invoked below, so that call runs with
        // these values already in place.
        ga.dispatchPeriod = 20;

        Logger.Info("Setup google analytics ga  " + ConfigMain.Bundle_identifier + " v." + ConfigVersion.GetFullVersion() + " code " + ConfigApiKeys.Google_analytics_code);


        //call awake since it's turned on
        ga.CustomAwake();


    }

}

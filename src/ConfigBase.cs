/*
 * Base for the config assets: it blocks property writes in play mode, logs all public property
 * values as JSON, and logs timestamped value lists.
 */
using UnityEngine;
using System.Reflection;


public class ConfigBase : ScriptableObject
{
    protected void RejectChange()
    {
        if (Application.isPlaying)
        {
            throw new UnityException("Cannot modify values at runtime");
        }
    }

    public string LogJson()
    {
        JSONObject logJson = new JSONObject();
        // GetProperties on the runtime type also picks up the subclass getters, and each value is
        // stored as a string under its property name.
        foreach (var propInfo in GetType().GetProperties())
        {
            logJson.AddField(propInfo.Name, propInfo.GetValue(this, null).ToString());
            
        }

        Logger.Info(this.GetType().Name + logJson.ToString(true));
        return string.Empty;
    }




    //Log here for config only
    protected void Log<T>(params T[] some)
    {
        Log(this.GetType().Name, some);
    }

    protected void Log<T>(string what, params T[] some)
    {
        // Non-development builds return at once. Example: Time.time 12.5, what "ConfigMain", items
        // 3 and 4 give "12.5: ConfigMain <3><4>".
        if (Debug.isDebugBuild == false) return;

        string log = Time.time + ": " + what + " ";
        foreach (var item in some)
        {
            log += ("<" + item.ToString() + ">");
        }
        Logger.Info(log);
    }
}

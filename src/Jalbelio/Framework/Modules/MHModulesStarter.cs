using UnityEngine;
using Jalbelio.Framework.FTUE;

/// <summary>
/// The first object of the scene: starts the build's modules and provides the FTUE storage.
/// </summary>
public class MHModulesStarter : MonoBehaviour
{
	void Awake()
	{
		Logger.Info("Build " + ConfigManager.ConfigMain.configBundle + " version " + ConfigManager.ConfigVersion.GetFullVersion());
		MHModuleBundle.StartApp();
		new FtueStorageDefaultMobile();
	}
}

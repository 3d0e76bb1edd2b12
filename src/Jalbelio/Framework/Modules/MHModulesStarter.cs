using UnityEngine;

/// <summary>
/// The first object of the scene: starts the build's modules.
/// </summary>
public class MHModulesStarter : MonoBehaviour
{
	void Awake()
	{
		Logger.Info("Build " + ConfigManager.ConfigMain.configBundle + " version " + ConfigManager.ConfigVersion.GetFullVersion());
		MHModuleBundle.StartApp();
	}
}

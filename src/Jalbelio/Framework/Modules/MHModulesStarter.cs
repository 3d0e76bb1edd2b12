using UnityEngine;
using Jalbelio.Framework.FTUE;
using Jalbelio.CacerToolkit.InAppsCommon;
using AlraVex;

/// <summary>
/// The first object of the scene: starts the build's modules and provides the FTUE storage, the
/// user, the tournament passes, the shop manager and the store.
/// </summary>
public class MHModulesStarter : MonoBehaviour
{
	void Awake()
	{
		Logger.Info("Build " + ConfigManager.ConfigMain.configBundle + " version " + ConfigManager.ConfigVersion.GetFullVersion());
		MHModuleBundle.StartApp();
		new FtueStorageDefaultMobile();
		new UserManager();
		new TournamentWithoutCooldownManager();
		new MagicShopManager();
		new IAPManager();
	}
}

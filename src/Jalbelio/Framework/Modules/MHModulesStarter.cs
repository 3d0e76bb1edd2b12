using System.Collections.Generic;
using UnityEngine;
using Jalbelio.Framework.FTUE;
using Jalbelio.CacerToolkit.InAppsCommon;
using AlraVex;

/// <summary>
/// The first object of the scene: starts the build's modules and provides the FTUE storage, the
/// user, the tournament passes, the shop manager, the store, the stats, the shuffles and the
/// notifications.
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
		new StatsManager();
		new ShuffleManager(KnownShuffles());
		new NotificationsManager();
	}

	/// <summary>
	/// The deals are the seeds 1 to 1000; the first 100 are the easy ones, and the first 50 of
	/// those play out to all four kings.
	/// </summary>
	static List<ShuffleModel> KnownShuffles()
	{
		List<ShuffleModel> shuffles = new List<ShuffleModel>();
		for (int seed = 1; seed <= 1000; seed++)
		{
			shuffles.Add(new ShuffleModel(seed, seed <= 50 ? ShuffleModel.ShuffleType.FourK : seed <= 100 ? ShuffleModel.ShuffleType.EasyNo4K : ShuffleModel.ShuffleType.Normal));
		}
		return shuffles;
	}
}

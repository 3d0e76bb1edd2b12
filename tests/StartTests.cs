/*
 * Boots the program briefly, or sets a config bundle, and checks the start-up path. It expects
 * modules to start, the opponents table to exist in SQLite and the session id to be logged. It
 * also expects the crash-report lifetime and the analytics fields to come from config.
 */
using Jalbelio.Base;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void HostStartsModulesDatabaseAndSession()
	{
		Program.Main(new[] { "--seconds", "0.2" });

		Assert.Contains(logs, l => l.Contains("Starting module BackButtonMHModule"));
		Assert.Contains(logs, l => l.Contains("DB table OpponentsSchema ready for OpponentsTable"));
		// Queries sqlite_master directly so that the table is proven to exist in the database, not
		// just named in the log.
		Assert.Equal(1, MHDBManager.GetHelper().connection.ExecuteScalar<int>("select count(*) from sqlite_master where name = 'OpponentsSchema'"));
		Assert.Contains(logs, l => l.Contains("Session id " + MHSessionID.Get()));
		Assert.DoesNotContain(logs, l => l.Contains("Could not parse"));
	}

	[Fact]
	public void BundleSettingPicksTheModulesAndAnUnknownModuleFails()
	{
		ConfigMain.configBundle = ConfigBundles.DEV_TOW1;
		Assert.NotNull(MHModel.GetMHModule<BackButtonMHModule>());
		Assert.True(MHModel.GetMHModule<BackButtonMHModule>().enabled.AsBool);

		// Unload drops the loaded bundle, so the next lookup reads the newly set one.
		MHModuleBundle.Unload();
		ConfigMain.configBundle = ConfigBundles.CHA1_AND;
		var e = Assert.Throws<UnityEngine.UnityException>(() => MHModel.GetMHModule<BackButtonMHModule>());
		// In a bundle without the module, the lookup throws with "missing from build" in the
		// message.
		Assert.Contains("missing from build", e.Message);
	}

	[Fact]
	public void TheCrashReportsSessionHoldsTheLifetimeInDays()
	{
		// The first-start stamp lies 2 days and 60 s back; the lifetime is counted in whole days,
		// so 172860 s gives 2.
		MHPlayerPrefs.SetPref(PrefType.INT, AlraVex.UserManager.firstStartKey, DateTimeUtil.GetUnixTimestamp() - 2 * 86400 - 60);
		Program.Main(new[] { "--seconds", "0.2" });

		Assert.Single(logs, "Bugsnag session.lifetime = 2");
	}

	[Fact]
	public void AtStartTheAnalyticsHoldTheConfigsTrackingCodeAndHaveStarted()
	{
		Program.Main(new[] { "--seconds", "0.2" });

		var ga = UnityEngine.Object.FindObjectOfType<GoogleAnalyticsV4>();
		Assert.Equal(("MHManagersTournament", "UA-LOCAL-1", "Solitaire", "local.solitaire", "1.0.local"), (ga.name, ga.otherTrackingCode, ga.productName, ga.bundleIdentifier, ga.bundleVersion));
		Assert.True(ga.started);
	}
}

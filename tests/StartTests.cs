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

		MHModuleBundle.Unload();
		ConfigMain.configBundle = ConfigBundles.CHA1_AND;
		var e = Assert.Throws<UnityEngine.UnityException>(() => MHModel.GetMHModule<BackButtonMHModule>());
		Assert.Contains("missing from build", e.Message);
	}
}

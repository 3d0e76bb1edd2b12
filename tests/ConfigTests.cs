/*
 * Checks the config objects the GameTest base exposes, read from JSON resources under the test
 * binary's Resources folder. The tests cover that each config loads once, rejects setters while
 * playing, logs itself, and sets up Google Analytics. A missing config file must throw with a
 * clear message.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigTests : GameTest
{
	[Fact]
	public void ConfigsLoadOnceAndAMissingOneThrows()
	{
		Assert.Same(ConfigMain, ConfigMain);
		Assert.Equal("cha1_android", ConfigMain.GetProjectAndPlatform());
		Assert.Equal("market://details?id=local.solitaire", ConfigStore.GetFullStoreUrl());
		Assert.Equal("http://127.0.0.1:8765", ConfigUrls.Mhapi_base);

		// The store config's JSON is renamed away, and Player.Reset together with clearing
		// configStore forces the next read to load again, which throws. The finally block renames
		// the file back so later tests still find it.
		string asset = Path.Combine(AppContext.BaseDirectory, "Resources", "ConfigStore.json");
		File.Move(asset, asset + ".off");
		try
		{
			UnityEngine.StandIn.Player.Reset();
			configStore = null;
			var e = Assert.Throws<UnityException>(() => ConfigStore);
			Assert.Equal("Config ConfigStore missing from build", e.Message);
		}
		finally
		{
			File.Move(asset + ".off", asset);
		}
	}

	[Fact]
	public void VersionFallsBackInADebugBuild()
	{
		// In this debug build the version text is the local fallback and its int form is 0, while
		// the parsed form is 1.27.0.0.
		Assert.Equal("1.0.local", ConfigVersion.GetFullVersion());
		Assert.Equal(0, ConfigVersion.GetIntVersion());
		Assert.Equal(new Version("1.27.0.0"), ConfigVersion.GetFullVersionParsed());
	}

	[Fact]
	public void SettersThrowWhilePlaying()
	{
		var e = Assert.Throws<UnityException>(() => ConfigMain.App_name = "x");
		Assert.Equal("Cannot modify values at runtime", e.Message);
		Assert.Throws<UnityException>(() => ConfigVersion.SetBuildVersion("7"));
		Assert.Equal("Solitaire", ConfigMain.App_name);
	}

	[Fact]
	public void LogJsonLogsEveryProperty()
	{
		// LogJson returns an empty string and writes the whole config as one log line starting
		// with "ConfigStore{", empty values included.
		Assert.Equal(string.Empty, ConfigStore.LogJson());
		string log = logs.Find(l => l.StartsWith("ConfigStore{"));
		Assert.Contains("\"Store_url_id\": \"local.solitaire\"", log);
		Assert.Contains("\"Android_keystore_filename\": \"\"", log);
	}

	[Fact]
	public void GoogleAnalyticsIsSetUpFromTheConfigs()
	{
		// A null component throws. Otherwise the tracking codes for both platforms, product name,
		// bundle id and version come from the configs, and the component is started.
		Assert.Throws<UnityException>(() => LoadGoogleAnalyticsSettingsForCurrentProject(null));

		var ga = new GameObject("GA").AddComponent<GoogleAnalyticsV4>();
		LoadGoogleAnalyticsSettingsForCurrentProject(ga);

		Assert.Equal("UA-LOCAL-1", ga.androidTrackingCode);
		Assert.Equal("UA-LOCAL-1", ga.IOSTrackingCode);
		Assert.Equal("Solitaire", ga.productName);
		Assert.Equal("local.solitaire", ga.bundleIdentifier);
		Assert.Equal("1.0.local", ga.bundleVersion);
		Assert.Equal(20, ga.dispatchPeriod);
		Assert.True(ga.started);
	}
}

/*
 * Tests the debug menu prefab loaded from Resources/DebugMenu: how registered functions become
 * buttons in submenus, its info panel, its swipe toggle and key input, and the entries that debug
 * components register. NewMenu, Labels, Click and Swipe are public so that GameModalTests can
 * drive the same menu. Labels and Click find a button by the Text on the last child of the object
 * holding its Button. Click runs a short step after clicking so the click's effects show before
 * the next lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Jalbelio.Currencies;
using Jalbelio.Dashboard;
using Jalbelio.Events;
using Jalbelio.Leaderboard;
using Jalbelio.Navigation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DebugMenuTests : GameTest
{
	public static GameObject NewMenu()
	{
		return Object.Instantiate(Resources.Load<GameObject>("DebugMenu/DebugMenu"));
	}

	private static Transform Functions(GameObject menu)
	{
		return menu.transform.Find("Panel/Content/Functions");
	}

	private static Text Label(Transform button)
	{
		Transform withButton = button.GetComponentInChildren<Button>().transform;
		return withButton.GetChild(withButton.childCount - 1).GetComponent<Text>();
	}

	public static List<string> Labels(GameObject menu)
	{
		return Functions(menu).Cast<Transform>().Select(b => Label(b).text).ToList();
	}

	public static void Click(GameObject menu, string label)
	{
		Transform button = Functions(menu).Cast<Transform>().First(b => Label(b).text == label);
		ExecuteEvents.Execute(button.GetComponentInChildren<Button>().gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Run(0.05f);
	}

	/// <summary>
	/// Drags from x 0 to x -10 on the menu's root. Each call toggles the Panel, as the swipe test
	/// checks.
	/// </summary>
	public static void Swipe(GameObject menu)
	{
		ExecuteEvents.Execute(menu, new PointerEventData(EventSystem.current) { position = new Vector2(0, 0) }, ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(menu, new PointerEventData(EventSystem.current) { position = new Vector2(-10, 0) }, ExecuteEvents.endDragHandler);
	}

	[Fact]
	public void RegisteredFunctionsShowAsButtonsInSubmenusAndRunOnClick()
	{
		GameObject menu = NewMenu();
		CurrencyTests.Start<MagicMHModule>();
		new GameObject("Debug").AddComponent<DebugMagic>();
		string param = null;
		Run(0.05f);
		// The menu is opened before the parameter function and the balance are published, and the
		// labels and info text below show that both still arrive.
		Swipe(menu);
		// The path puts "Set level" under a "Various" submenu, and "3" becomes the input field's
		// starting text.
		EventBus.Instance.Publish(new DebugChannel.AddDebugFunctionWithParam { name = "Various/Set level", functionWithParam = p => param = p, defaultParamvalue = "3" });
		EventBus.Instance.Publish(new DebugChannel.MagicBalance(12));
		Run(0.05f);

		Assert.Equal(new[] { "Magic", "Various" }, Labels(menu));
		Assert.Contains("MagicBalance = 12\n", menu.transform.Find("Panel/Content/InfoPanel/InfoText").GetComponent<Text>().text);
		Click(menu, "Magic");
		Assert.Equal("← Back", Labels(menu).First());
		Assert.Equal("← Back", Labels(menu).Last());
		Assert.Contains("Magic +10", Labels(menu));
		int balance = CurrencyTests.Balance<Currency.Magic>();
		Click(menu, "Magic +10");
		Assert.Equal(balance + 10, CurrencyTests.Balance<Currency.Magic>());
		Click(menu, "Clear magic");
		Assert.Equal(0, CurrencyTests.Balance<Currency.Magic>());

		Click(menu, "← Back");
		Click(menu, "Various");
		InputField field = Functions(menu).GetComponentInChildren<InputField>();
		Assert.Equal("3", field.text);
		// The field is edited so the call must pass the field's text, "9", and not the default
		// "3".
		field.text = "9";
		Click(menu, "Set level");
		Assert.Equal("9", param);

		// Removing the only entry of "Various" drops the submenu too, leaving "Magic" alone at the
		// root.
		EventBus.Instance.Publish(new DebugChannel.RemoveDebugFunction { name = "Various/Set level" });
		Run(0.05f);
		Assert.Equal(new[] { "Magic" }, Labels(menu));
	}

	[Fact]
	public void ASwipeTogglesTheMenuAndTheKeysReachItsToggle()
	{
		var dashboard = new GameObject("Dashboard");
		dashboard.AddComponent<DashboardControllerBase>();
		dashboard.AddComponent<EventSystemDashboard>();
		GameObject menu = NewMenu();
		var heard = new List<string>();
		EventBus.Instance.AddListener<DebugChannel.EnabledMenu>(this, e => heard.Add("enabled"));
		EventBus.Instance.AddListener<DebugChannel.DisabledMenu>(this, e => heard.Add("disabled"));
		Run(0.1f);

		// The first swipe shows the Panel and publishes EnabledMenu; the second hides it and
		// publishes DisabledMenu.
		for (int i = 0; i < 2; i++)
		{
			Swipe(menu);
			Assert.Equal(i == 0, menu.transform.Find("Panel").gameObject.activeSelf);
		}
		Assert.Equal(new[] { "enabled", "disabled" }, heard);

		// F1 held alone logs nothing. After its release, a half-second Space press logs the toggle
		// once, and Space held for 1.1 seconds logs it a second time without any release.
		Input.Press(KeyCode.F1);
		Run(0.1f);
		Assert.DoesNotContain("[DebugMenuKeyInput] Toggle debug", logs);
		Input.Release(KeyCode.F1);
		Run(0.1f);
		Input.Press(KeyCode.Space);
		Run(0.5f);
		Input.Release(KeyCode.Space);
		Run(0.1f);
		Assert.Single(logs, "[DebugMenuKeyInput] Toggle debug");
		Input.Press(KeyCode.Space);
		Run(1.1f);
		Assert.Equal(2, logs.Count(l => l == "[DebugMenuKeyInput] Toggle debug"));
	}

	[Fact]
	public void TheConsoleShopAndTowerEntriesDoTheirWork()
	{
		GameObject menu = NewMenu();
		var debug = new GameObject("Debug");
		debug.AddComponent<DebugConsoleManager>();
		debug.AddComponent<DebugShops>();
		debug.AddComponent<DebugTowerLeaderboard>();
		// The storage, user, leaderboard and tournament managers are built so the Leaderboard and
		// Various entries have something to act on. The cooldown starts now, so it stays non-zero
		// until it is reset.
		var storage = new PlayerStorageTowerCacheAndCIL();
		new AlraVex.UserManager();
		new TowerLeaderboardManager();
		var tournament = new AlraVex.TournamentManager();
		EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp()));
		var heard = new List<object>();
		EventBus.Instance.AddListener<NavigationChannel.Open>(this, e => heard.Add(e.screen.GetType().Name + " " + e.args));
		EventBus.Instance.AddListener<NotificationsChannel.ScheduleNotification>(this, e => heard.Add(e.type));
		// The rate flag starts at 1 and the orientation at LandscapeLeft, so the Various entries
		// show a change: the flag goes to 0 and the orientation to Portrait.
		MHPlayerPrefs.SetPref(PrefType.INT, "rate_modal_shown", 1);
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Run(0.05f);
		Swipe(menu);
		Run(0.05f);

		Assert.Equal(new[] { "Leaderboard", "Shops", "Various" }, Labels(menu));
		Click(menu, "Various");
		foreach (string entry in new[] { "Reset RateUs flag", "Open RateUs", "Send Debug Notification", "orientation force" })
		{
			Click(menu, entry);
		}
		Assert.Equal(0, PlayerPrefs.GetInt("rate_modal_shown"));
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Assert.NotEqual(0, tournament.GetCooldownSecondsRemained());
		Click(menu, "Reset tournament cooldown");
		Assert.Equal(0, tournament.GetCooldownSecondsRemained());
		Click(menu, "← Back");
		Click(menu, "Shops");
		Click(menu, "Open default shop");
		Click(menu, "Open narrow loss shop");
		// Screen opens and notifications share one list in click order: the RateUs screen, the
		// debug notification, then the two shops with their args.
		Assert.Equal(new object[] { "RateUsScreen True", DRADAFEN.NotificationType.Debug, "MagicShopScreen defaultShop", "NarrowLossShopScreen True" }, heard);
		Click(menu, "← Back");
		Click(menu, "Leaderboard");
		Click(menu, "LDB set score 1100");
		Assert.Equal(1100, storage.ScoreCurrentMemory);
	}

	[Fact]
	public void TheInfoPanelOpenedDuringAGameShowsTheGamesValuesAndAMagicUse()
	{
		// The first start lies three days and a minute back, which gives "Lifetime = 3". The free
		// magic was claimed 355 seconds ago, so the daily cooldown is 86400 − 355 = 86045 seconds,
		// inside the 86000–86049 range that the pattern allows.
		MHPlayerPrefs.SetPref(PrefType.INT, AlraVex.UserManager.firstStartKey, DateTimeUtil.GetUnixTimestamp() - 3 * 86400 - 60);
		MHPlayerPrefs.SetPref(PrefType.INT, AlraVex.StatsManager.gamesPlayedKey, 9);
		MHPlayerPrefs.SetPref(PrefType.INT, AlraVex.StatsManager.tournamentsWonKey, 1);
		MHPlayerPrefs.SetPref(PrefType.INT, AlraVex.StatsManager.tournamentsPlayedKey, 4);
		MHPlayerPrefs.SetPref(PrefType.INT, "ppKeyFreeMagicLastClaim", DateTimeUtil.GetUnixTimestamp() - 355);
		// "--debug-menu-at 1.5" opens the menu during the two-second game, so the info panel shows
		// that game's values; one magic use then brings the balance from 5 to 4.
		Program.Main(new[] { "--seconds", "2", "--debug-menu-at", "1.5" });
		int shuffle = Provided<AlraVex.BaseTournamentManager>().tournamentModel.GetCurrentShuffle().GetValue();
		Text info = Object.FindObjectOfType<DebugMenuFunctionality>().transform.Find("Panel/Content/InfoPanel/InfoText").GetComponent<Text>();

		Assert.StartsWith("ShuffleID = " + shuffle + "\n", info.text);
		Assert.Matches("MagicBalance = 5\nDailyCooldown = 860[0-4][0-9]\n", info.text);
		Assert.EndsWith("Lifetime = 3\nNumPlayedGames = 9\nFTUEStep = main 2\nTournamentWins = 1\nTournamentsPlayed = 4\n", info.text);
		ExecuteEvents.Execute(Object.FindObjectOfType<MagicButton>().gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Run(2f);
		Assert.Contains("MagicBalance = 4\n", info.text);
	}
}

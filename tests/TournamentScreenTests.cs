/*
 * Opens tournament modals through test navigation flows on a started DEV_CHA1 build and drives
 * them with taps. The cases cover skipping the lose screen's cooldown by pass, magic or diamonds,
 * buying from the narrow-loss shop, the winner popup, and cooldown notifications. Each test sets
 * tm after StartBuild, and Opponent relies on it.
 */
using System.Collections.Generic;
using System.Linq;
using AlraVex;
using Jalbelio.Currencies;
using Jalbelio.Events;
using Jalbelio.Modals;
using Jalbelio.Navigation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AlraVex.MHNavigationChannel;
using static CurrencyTests;
using static ShopScreenTests;

public class TournamentScreenTests : TournamentTest
{
	TournamentManager tm;

	/// <summary>
	/// A lost tournament's cooldown with that many seconds left, and the lose screen opened on it.
	/// </summary>
	GameObject OpenLoseScreen(int secondsLeft)
	{
		// Backdates the cooldown start to now - COOLDOWN_SECONDS + secondsLeft, so exactly
		// secondsLeft remain (600 gives 600 s); the 0.6 s run lets the modal finish opening.
		EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp() - TournamentManager.COOLDOWN_SECONDS + secondsLeft));
		EventBus.Instance.Publish(new NavigationChannel.Open(new LeaderboardLoseScreen(Manager.ScreenType.Modal)));
		Run(0.6f);
		return NavigationTests.OpenModal("LeaderboardLoseScreen");
	}

	static GameObject Find(GameObject modal, string path)
	{
		// Paths are relative to the first child of the modal content, which is the attached
		// screen.
		return modal.GetComponent<ModalViewModel>().myContentGO.transform.GetChild(0).Find(path).gameObject;
	}

	[Fact]
	public void TheLoseScreenCountsTheCooldownDownAndAPassMagicOrDiamondsSkipIt()
	{
		StartBuild(ConfigBundles.DEV_CHA1);
		tm = (TournamentManager)Provided<BaseTournamentManager>();
		MHPlayerPrefs.SetPref(PrefType.INT, StatsManager.tournamentsPlayedKey, 2);
		var flow = new NavigationTests.TestFlow();
		flow.nodes["LeaderboardLoseScreen"] = new LeaderboardLoseNode();
		Manager.Instance.Setup(flow);

		// Without ranks: the no-data panel, the cost slide and the countdown.
		GameObject modal = OpenLoseScreen(600);
		// The player server is out of reach, so no ranks arrive and the no-data panel shows.
		Assert.True(Find(modal, "RanksSlot/LeaderboardSlotsAndTimer/ErrorNoData").activeSelf);
		Assert.Equal((false, true, false), (Find(modal, "Reset/Slide1").activeSelf, Find(modal, "Reset/Slide2").activeSelf, Find(modal, "Reset/Slide2TWNCD").activeSelf));
		// Skipping costs 1 magic or 10 diamonds.
		Assert.Equal(("Costs 1", "Costs 10"), (Find(modal, "Reset/Slide2/CostText").GetComponent<Text>().text, Find(modal, "Reset/Slide2/DiamondsButton/CostText").GetComponent<Text>().text));
		Text clock = Find(modal, "Reset/Slide2/TimeToNext/CooldownText").GetComponent<Text>();
		string before = clock.text;
		Run(2f);
		Assert.NotEqual(before, clock.text);

		// Magic skips it, and the balance drops at once.
		int magic = Balance<Currency.Magic>();
		Text balance = modal.GetComponentInChildren<MagicBalanceVM>().amount;
		Tap(Find(modal, "Reset/Slide2/MagicButton").transform);
		// The magic balance, its label and the cooldown all change before the closing animation
		// runs.
		Assert.Equal((magic - 1, (magic - 1).ToString(), 0), (Balance<Currency.Magic>(), balance.text, tm.GetCooldownSecondsRemained()));
		Run(0.5f);
		Assert.True(modal == null);

		// A pass goes first, on its own slide.
		Add<Currency.TournamentWithoutCooldown>(1);
		modal = OpenLoseScreen(600);
		Assert.Equal((false, true), (Find(modal, "Reset/Slide2").activeSelf, Find(modal, "Reset/Slide2TWNCD").activeSelf));
		Assert.Equal("1 X", Find(modal, "Reset/Slide2TWNCD/balance_twncd/Balance").GetComponent<Text>().text);
		Tap(Find(modal, "Reset/Slide2TWNCD/PassButton").transform);
		Assert.Equal((0, magic - 1), (Balance<Currency.TournamentWithoutCooldown>(), Balance<Currency.Magic>()));
		Run(0.5f);
		Assert.True(modal == null);

		// Diamonds: not enough keeps the screen, enough skips it.
		modal = OpenLoseScreen(600);
		// Sets diamonds to exactly 9, one short of the cost of 10; after 1 more is added, the tap
		// spends all 10.
		Add<Currency.Diamonds>(9 - Balance<Currency.Diamonds>());
		Tap(Find(modal, "Reset/Slide2/DiamondsButton").transform);
		Run(1.1f);
		Assert.NotNull(modal);
		Add<Currency.Diamonds>(1);
		Tap(Find(modal, "Reset/Slide2/DiamondsButton").transform);
		Assert.Equal(0, Balance<Currency.Diamonds>());
		Run(0.5f);
		Assert.True(modal == null);

		// At zero the costs hide; a close during the in animation is ignored, a later one resets
		// navigation.
		EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp() - TournamentManager.COOLDOWN_SECONDS + 2));
		EventBus.Instance.Publish(new NavigationChannel.Open(new LeaderboardLoseScreen(Manager.ScreenType.Modal)));
		modal = NavigationTests.OpenModal("LeaderboardLoseScreen");
		Tap(modal.GetComponent<ModalViewModel>().closeButton);
		Run(3f);
		Assert.Equal((false, false), (Find(modal, "Reset/Slide2/CostText").activeSelf, Find(modal, "Reset/Slide2/TimeToNext").activeSelf));
		bool reset = false;
		EventBus.Instance.AddListener<NavigationChannel.ResetStack>(this, e => reset = true);
		Tap(modal.GetComponent<ModalViewModel>().closeButton);
		Run(0.1f);
		Assert.True(reset && modal == null);
	}

	Player Opponent()
	{
		// The local match's only player other than the user.
		return ((TournamentModel)tm.tournamentModel).GetLocalMatch().players.Single(p => p != User);
	}

	[Fact]
	public void TheNarrowLossShopShowsTheMarginAndBuysItsPackageOnce()
	{
		StartBuild(ConfigBundles.DEV_CHA1);
		tm = (TournamentManager)Provided<BaseTournamentManager>();
		tm.StartTournamentOrNextRound();
		// Loses 20 to 22, a 2-point margin, and then empties the magic balance.
		Finish(Opponent(), 20, 22);
		Add<Currency.Magic>(-Balance<Currency.Magic>());
		var flow = new NavigationTests.TestFlow();
		flow.nodes["NarrowLossShopScreen"] = new NarrowLossShopNode();
		Manager.Instance.Setup(flow);
		var purchases = new List<string>();
		EventBus.Instance.AddListener<DRADAFEN.IAPChannel.PurchaseStart>(this, e => purchases.Add(e.package.GetSku()));
		var finished = new List<bool>();
		EventBus.Instance.AddListener<ShopChannel.ShopModalFinished>(this, e => finished.Add(e.userPurchased));

		EventBus.Instance.Publish(new NavigationChannel.Open(new NarrowLossShopScreen(Manager.ScreenType.Modal)));
		Run(0.1f);
		var shop = NavigationTests.OpenModal("NarrowLossShopScreen").GetComponentInChildren<NarrowLossShopModal>();
		// The texts show the margin and the content, duration and price of the 5_magic_0.99_time_3
		// package.
		Assert.Equal(("You lost by only 2 points!", "5 magic", "3 minutes", "$0.99"), (shop.bubbleText.text, shop.magicText.text, shop.timeText.text, shop.priceText.text));
		Tap(shop.buyButton.transform);
		// Two quick taps start only one purchase.
		Tap(shop.buyButton.transform);
		Assert.Equal(new[] { "5_magic_0.99_time_3" }, purchases);
		Run(0.5f);
		// The modal finishes and closes, reporting no completed purchase.
		Assert.Equal(new[] { false }, finished);
		Assert.True(shop == null);
	}

	/// <summary>
	/// A node that is always valid and attaches the WinLocalTournament modal under the
	/// "VersusSolitaire" feature slug.
	/// </summary>
	class WinnerNode : Node
	{
		public override bool IsValid(object args) { return true; }
		public override void Attach(MHScreen screen, object args) { AttachModalWithCallback(GetResourceSlug("WinLocalTournament"), screen); }
		public override void Deattach(MHScreen screen, object args) { }
		public override string GetFeatureSlug() { return "VersusSolitaire"; }
	}

	[Fact]
	public void TheWinnerPopupLogsTheWinnerAndFinishes()
	{
		StartBuild(ConfigBundles.DEV_CHA1);
		tm = (TournamentManager)Provided<BaseTournamentManager>();
		// Wins each round 30 to 10 until the finale has been played.
		do
		{
			tm.StartTournamentOrNextRound();
			Finish(Opponent(), 30, 10);
		}
		while (!tm.versusTournament.IsFinishedWithFinalePlayed());
		var flow = new NavigationTests.TestFlow();
		flow.nodes["TournamentWinScreen"] = new WinnerNode();
		Manager.Instance.Setup(flow);
		EventBus.Instance.Publish(new NavigationChannel.Open(new TournamentWinScreen(Manager.ScreenType.Modal)));
		GameObject popup = NavigationTests.OpenModal("TournamentWinScreen");
		Run(0.5f);
		Assert.Same(User, tm.versusTournament.GetTournamentWinner());
		Assert.Contains("[WinLocalTournamentVM] Show winner " + User, logs);
		// The popup has closed itself within 0.5 s.
		Assert.True(popup == null);
	}

	[Fact]
	public void ALostTournamentsCooldownSchedulesItsNotificationASkipCancelsItAndTheDebugEntryDeliversOne()
	{
		MHPlayerPrefs.SetPref(PrefType.INT, StatsManager.tournamentsPlayedKey, 2);
		// Two played tournaments are set before the program boots on the cooldown modal.
		Program.Main(new[] { "--seconds", "1", "--screen", "TournamentCooldownModal" });
		string scheduled = logs.Single(l => l.StartsWith("LocalNotifications: CooldownCleared scheduled in "));
		// Word 4 of the log line is the delay in seconds; 899 to 900 allows for one second passing
		// within the 900 s cooldown.
		Assert.InRange(int.Parse(scheduled.Split(' ')[4]), 899, 900);

		// Skipping the cooldown with magic cancels the scheduled notification.
		Tap(Find(NavigationTests.OpenModal("TournamentCooldownScreen"), "Reset/Slide2/MagicButton").transform);
		Run(0.1f);
		Assert.Contains("LocalNotifications: CooldownCleared cancelled", logs);
		GameObject menu = Object.FindObjectOfType<DebugMenuFunctionality>().gameObject;
		// A swipe opens the debug menu, and its Various entry schedules one notification with a 0
		// s delay, which is then delivered.
		DebugMenuTests.Swipe(menu);
		Run(0.05f);
		DebugMenuTests.Click(menu, "Various");
		DebugMenuTests.Click(menu, "Send Debug Notification");
		Assert.Equal(new[] { "LocalNotifications: Debug scheduled in 0 s", "LocalNotifications: Debug delivered" }, logs.Where(l => l.Contains(": Debug")));
	}
}

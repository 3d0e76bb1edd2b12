/*
 * Starts the app as a fresh launch for a config bundle, through StartBuild and a ManagerStarter,
 * then plays it by taps and by winning boards outright. Results are read from three places:
 * "[Navigation] attach" log lines, the tournament events collected in heard, and the count of
 * "[GameModal] Deal" lines, which rises with each new game. A test that needs a second launch
 * first clears the player, the bus singleton and the module bundle, while stored data such as a
 * cooldown carries over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlraVex;
using Jalbelio.Events;
using Jalbelio.Framework.FTUE;
using Jalbelio.Modals;
using Jalbelio.Navigation;
using Jalbelio.Tower;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The app's flows as ManagerStarter opens them on MHScreenFlow, for each build.
/// </summary>
public class FlowTests : TournamentTest
{
	/// <summary>
	/// One second lets the splash and the first screens attach before any assertion.
	/// </summary>
	void StartApp(ConfigBundles bundle)
	{
		StartBuild(bundle);
		new GameObject("ManagerStarter").AddComponent<ManagerStarter>();
		Run(1f);
	}

	int Count(string line)
	{
		return logs.Count(l => l.StartsWith(line));
	}

	static ModalViewModel GameModal()
	{
		// Looks up the game modal anew on each call, taking the last GameModalKlondike found,
		// since games are redealt during a test.
		return UnityEngine.Object.FindObjectsOfType<GameModalKlondike>().Last().GetComponentInParent<ModalViewModel>();
	}

	static void Tap(GameObject go)
	{
		ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	/// <summary>
	/// Plays every card to its foundation through the board's bus, which wins the game.
	/// </summary>
	void ClearBoard()
	{
		SolitaireBoardModel board = Provided<Game>().userSolitaireBoardViewModel.getModel();
		// Cards go in ascending value, so each suit's foundation builds up from its lowest card.
		// The keys are copied first because each move updates the map being walked.
		foreach (Card card in board.cardModelToPileModel.Keys.OrderBy(c => c.Value).ToList())
			board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(card, board.cardModelToPileModel[card], board.pileFoundations[card.Suit], BoardChannel.MoveCardSource.AUTO_END));
	}

	[Fact]
	public void ClassicStartsOnThePracticeWhichADrawReplaysAForfeitRestartsAndItsEndLeadsToTheTournament()
	{
		StartApp(ConfigBundles.DEV_CHA1);
		Assert.Equal(new[] { "[Navigation] attach ApplicationRoot", "[Navigation] attach SplashScreenLoaderScreen", "[Navigation] attach PracticeGameScreen" }, logs.Where(l => l.Contains("attach")));
		Assert.Equal(1, Count("[GameModal] Deal"));

		var practice = (PracticeGameModel)Provided<BaseTournamentManager>().tournamentModel;
		// The practice opponent finishes, and the practice screen is attached and dealt a second
		// time, so the game replays.
		Finish(practice.GetPracticeMatch().players.Single(p => p != User), 9, 9);
		Run(1f);
		Assert.Equal(2, Count("[Navigation] attach PracticeGameScreen"));
		Assert.Equal(2, Count("[GameModal] Deal"));

		// Closing forfeits the practice: the splash attaches again, a third game is dealt, and the
		// "main" FTUE is still unfinished.
		Tap(GameModal().closeButton.gameObject);
		Run(1f);
		Assert.Contains("round end 0 Forfeit", heard);
		Assert.Equal(2, Count("[Navigation] attach SplashScreenLoaderScreen"));
		Assert.Equal(3, Count("[GameModal] Deal"));
		Assert.False(Provided<IFtueStorage>().HasFinished("main"));

		// Winning the practice plays the four kings screen and completes the "main" FTUE. It then
		// starts a Normal tournament with its round screen and a fourth deal.
		ClearBoard();
		Run(10f);
		Assert.Contains("round end 0 Won4K", heard);
		Assert.Equal(1, Count("[Navigation] attach FourKingsAnimationScreen"));
		Assert.True(Provided<IFtueStorage>().HasFinished("main"));
		Assert.Equal(new[] { "started Normal", "round start" }, heard.Skip(heard.Count - 2));
		Assert.Equal(1, Count("[Navigation] attach TournamentRoundScreen"));
		Assert.Equal(4, Count("[GameModal] Deal"));
	}

	[Fact]
	public void SinglePlayerGoesFromTheSplashToAGameItsEndPopupAndTheNextTournament()
	{
		StartApp(ConfigBundles.DEV_SIM1);
		Assert.Equal(new[] { "[Navigation] attach ApplicationRoot", "[Navigation] attach SplashScreenLoaderScreen", "[Navigation] attach TournamentNoTreeMetaScreen", "[Navigation] attach TournamentRoundScreen" }, logs.Where(l => l.Contains("attach")));
		// The single-player build goes straight from the splash to a tournament round.
		Assert.Equal(new[] { "started SinglePlayer", "round start" }, heard);
		Assert.Equal(1, Count("[GameModal] Deal"));

		Tap(GameModal().closeButton.gameObject);
		Run(1f);
		Assert.Equal(new[] { "started SinglePlayer", "round start", "round end 1 Forfeit", "ended False" }, heard);
		TapClose("GameResultsScreen");
		// After the results popup closes, the events from index 4 on are a new tournament and its
		// round.
		Assert.Equal(new[] { "started SinglePlayer", "round start" }, heard.Skip(4));
		Assert.Equal(2, Count("[GameModal] Deal"));
	}

	[Fact]
	public void TheTowerGoesFromTheSplashToItsRoundAndAfterAWinToTheNextRound()
	{
		StartApp(ConfigBundles.DEV_TOW1);
		Assert.Equal(new[] { "started Tower", "round start" }, heard);
		Assert.Equal(1, Count("[GameModal] Deal"));

		ClearBoard();
		Run(10f);
		Assert.Equal(new[] { "started Tower", "round start", "round end 1 Won4K", "round start" }, heard);
		// A won tower round moves the round number to 2 and deals a new game.
		Assert.Equal(2, ((TowerTournamentManager)Provided<BaseTournamentManager>()).modelAsTower.GetRoundNumber());
		Assert.Equal(2, Count("[GameModal] Deal"));
	}

	[Fact]
	public void EachMainScreenOpensItsScreenTheConfigOverridesItAndAnUnknownOneOpensNothing()
	{
		StartBuild(ConfigBundles.DEV_CHA1);
		var opened = new List<string>();
		EventBus.Instance.AddListener<NavigationChannel.Open>(this, e => opened.Add(e.screen.GetType().Name));
		var first = new List<string>();
		// Every MainScreen value, plus the undefined value 99, gets its own starter. The first
		// screen opened, or "nothing", is recorded in the order Enum.GetValues yields the values.
		foreach (MainScreen screen in Enum.GetValues(typeof(MainScreen)).Cast<MainScreen>().Append((MainScreen)99))
		{
			opened.Clear();
			new GameObject("ManagerStarter").AddComponent<ManagerStarter>().screenToStart = screen;
			Run(0.05f);
			first.Add(opened.FirstOrDefault() ?? "nothing");
			// The cooldown entry opens TournamentCooldownScreen, whose content is a
			// LeaderboardLoseModal.
			if (screen == MainScreen.TournamentCooldownModal) Assert.NotNull(NavigationTests.Content<LeaderboardLoseModal>("TournamentCooldownScreen"));
		}
		Assert.Equal(new[] { "ApplicationRoot", "MagicShopMetaScreen", "TournamentCooldownScreen", "TournamentWinScreen", "FacebookExampleScreen", "GameResultsScreen", "TournamentNoTreeMetaScreen", "PracticeGameScreen", "nothing" }, first);

		opened.Clear();
		// The private default_screen_to_start is set to GameResultsModal, and a starter whose
		// screenToStart is not assigned then opens GameResultsScreen.
		typeof(ConfigMain).GetField("default_screen_to_start", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ConfigMain, (int)MainScreen.GameResultsModal);
		new GameObject("ManagerStarter").AddComponent<ManagerStarter>();
		Run(0.05f);
		Assert.Equal("GameResultsScreen", opened.First());
	}

	/// <summary>
	/// Taps the named modal's close button and gives the transition two seconds.
	/// </summary>
	static void TapClose(string screen)
	{
		Tap(NavigationTests.OpenModal(screen).GetComponent<ModalViewModel>().closeButton.gameObject);
		Run(2f);
	}

	[Fact]
	public void AfterALostTournamentTheMainMenuWithItsExtrasLeadsToANewOneAndOnALaterStartToTheCooldown()
	{
		StartApp(ConfigBundles.DEV_CHA1);
		// The practice is won first, so the next game belongs to a tournament. The forfeit loses
		// it, and the lose and main menu screens then lead to a new tournament.
		ClearBoard();
		Run(10f);
		heard.Clear();
		Tap(GameModal().closeButton.gameObject);
		Run(2f);
		TapClose("LeaderboardLoseScreen");
		Assert.NotNull(NavigationTests.Content<MenuModal>("MainMenuScreen").GetComponentInChildren<ExtrasButton>());
		TapClose("MainMenuScreen");
		Assert.Equal(new[] { "round end 0 Forfeit", "ended False", "started Normal", "round start" }, heard);

		// The second lost tournament starts a cooldown, which a later start shows after the menu.
		Tap(GameModal().closeButton.gameObject);
		Run(2f);
		// Player, bus singleton and modules are cleared so StartApp runs like a new launch. The
		// cooldown from the second loss remains, and the lose screen follows the menu.
		UnityEngine.StandIn.Player.Reset();
		typeof(EventBus).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		MHModuleBundle.Unload();
		StartApp(ConfigBundles.DEV_CHA1);
		TapClose("MainMenuScreen");
		Assert.True(((TournamentManager)Provided<BaseTournamentManager>()).GetCooldownSecondsRemained() > 0);
		Assert.NotNull(NavigationTests.Content<LeaderboardLoseModal>("LeaderboardLoseScreen"));
	}

	[Fact]
	public void TheMainMenusExtrasButtonMarksTheDailyFreePackageAndATapOpensTheShop()
	{
		StartBuild(ConfigBundles.DEV_CHA1);
		// With step 3 of "main" set, the starter opens the main menu, whose extras button shows
		// the DailyFreeIcon; tapping it opens the magic shop.
		Provided<IFtueStorage>().SetStepFor(3, "main");
		new GameObject("ManagerStarter").AddComponent<ManagerStarter>();
		Run(1f);
		var extras = NavigationTests.Content<ExtrasButton>("MainMenuScreen");
		Assert.True(extras.transform.Find("DailyFreeIcon").gameObject.activeSelf);
		Tap(extras.gameObject);
		Run(1f);
		Assert.NotNull(NavigationTests.Content<ShopModal>("MagicShopScreen"));
	}

	[Fact]
	public void ATournamentWonInAllItsRoundsShowsTheWinnerPopupThenTheNextTournament()
	{
		StartApp(ConfigBundles.DEV_CHA1);
		// Four boards are cleared in a row. The last win ends the tournament as won, the winner
		// popup shows once, and a new Normal tournament starts.
		for (int game = 0; game < 4; game++)
		{
			ClearBoard();
			Run(10f);
		}
		Assert.Equal(new[] { "ended True", "started Normal", "round start" }, heard.Skip(heard.Count - 3));
		Assert.Equal(1, Count("[Navigation] attach TournamentWinScreen"));
		Assert.Contains("[WinLocalTournamentVM] Show winner " + User.name, logs);
	}

	/// <summary>
	/// The game screen's tower: its floors bottom to top (a hidden one marked "-") and the multiplier.
	/// </summary>
	static string Tower()
	{
		TowerVM tower = GameModal().GetComponentInChildren<TowerVM>();
		return string.Join(" ", tower.GetComponentsInChildren<TowerFloorVM>(true).OrderBy(f => f.transform.parent.localPosition.y).Select(f => (f.gameObject.activeSelf ? "" : "-") + f.floorNumber)) + " " + tower.transform.Find("Multiplier").GetComponent<Text>().text;
	}

	[Fact]
	public void TheTowerGameShowsTheFloorsOfItsRoundAndItsMultiplier()
	{
		StartApp(ConfigBundles.DEV_TOW1);
		var tm = (TowerTournamentManager)Provided<BaseTournamentManager>();
		// Floor 0, the lowest, is hidden, floors 1 and 2 show, and the multiplier reads x1. The
		// view's seed matches the tower model's.
		Assert.Equal("-0 1 2 x1", Tower());
		Assert.Equal(tm.modelAsTower.GetTowerSeed(), GameModal().GetComponentInChildren<TowerVM>().towerSeed);
	}

	[Fact]
	public void AWonTowerRoundClimbsAFloorAndALostOneStartsANewTower()
	{
		StartApp(ConfigBundles.DEV_TOW1);
		var tm = (TowerTournamentManager)Provided<BaseTournamentManager>();
		int seed = tm.modelAsTower.GetTowerSeed();
		Transform floor = GameModal().GetComponentInChildren<TowerFloorVM>().transform;
		ClearBoard();
		// Within 0.2 seconds of the win the floor is already below its start, so the climb is
		// animated. Once it settles, floors 1 to 3 show at x2.
		Run(0.2f);
		Assert.True(floor.localPosition.y < 0);
		Run(10f);
		Assert.Equal("1 2 3 x2", Tower());

		// Forfeiting the next round goes back to "-0 1 2 x1" with a new seed.
		Tap(GameModal().closeButton.gameObject);
		Run(10f);
		Assert.Equal("-0 1 2 x1", Tower());
		Assert.NotEqual(seed, GameModal().GetComponentInChildren<TowerVM>().towerSeed);
	}
}

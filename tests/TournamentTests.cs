/*
 * TournamentTest starts a build the way the scene does and logs tournament events as short strings
 * in heard, and Finish ends a game from two scores. The TournamentTests cases run the provided
 * tournament managers through single-player games, classic rounds, draws, cooldowns, practice
 * matches and navigation nodes, and read the event order from heard.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlraVex;
using Jalbelio.Events;
using Jalbelio.Framework.FTUE;
using Jalbelio.Navigation;
using Jalbelio.SinglePlayer;
using UnityEngine;
using Xunit;
using static AlraVex.MHNavigationChannel;

/// <summary>
/// A GameTest that starts a build as the scene does, with the player document's server out of
/// reach, and records the tournament events.
/// </summary>
public abstract class TournamentTest : GameTest
{
	protected readonly List<string> heard = new List<string>();

	protected TournamentTest()
	{
		// Sets the private mhapi_base field by reflection before any build starts, so server
		// requests go to port 1 on the local machine instead of the configured host.
		typeof(ConfigBaseUrls).GetField("mhapi_base", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ConfigUrls.configBaseUrls, "http://127.0.0.1:1");
	}

	protected void StartBuild(ConfigBundles bundle)
	{
		ConfigMain.configBundle = bundle;
		new GameObject("MHModules").AddComponent<MHModulesStarter>();
		new GameObject("SceneStarter").AddComponent<SceneStarter>();
		// Lets the modules and the scene starter run before listeners attach, so events from
		// start-up itself are not recorded.
		Run(0.1f);
		EventBus.Instance.AddListener<TournamentChannel.TournamentStarted>(this, e => heard.Add("started " + e.tournamentType));
		EventBus.Instance.AddListener<NavigationChannelTournament.TournamentRoundStart>(this, e => heard.Add("round start"));
		// Round ends carry the round's level and result, for example "round end 0 Won".
		EventBus.Instance.AddListener<NavigationChannelTournament.TournamentRoundEnd>(this, e => heard.Add("round end " + e.level + " " + e.gameResult.GetResult()));
		EventBus.Instance.AddListener<TournamentChannel.TournamentEnded>(this, e => heard.Add("ended " + e.userWon));
	}

	protected Player User
	{
		get { return Provided<UserManager>().userPlayer; }
	}

	/// <summary>
	/// Ends the game with the user's score against the opponent's.
	/// </summary>
	protected EndGameResult Finish(Player opponent, int userScore, int opponentScore)
	{
		// Both scores are set before the result is published, because the higher score decides the
		// round and equal scores make a draw.
		User.gameData.SetPlayerScore(userScore);
		opponent.gameData.SetPlayerScore(opponentScore);
		var result = new EndGameResult(User, new List<Player> { User, opponent });
		EventBus.Instance.Publish(new GameChannel.TheGameHasFinished(result));
		return result;
	}
}

public class TournamentTests : TournamentTest
{
	/// <summary>
	/// The shuffle types counted as easy deals.
	/// </summary>
	static readonly ShuffleModel.ShuffleType[] easy = { ShuffleModel.ShuffleType.FourK, ShuffleModel.ShuffleType.EasyNo4K };

	Player Opponent(TournamentManager tm)
	{
		var practice = tm.tournamentModel as PracticeGameModel;
		// During a practice match, the opponent comes from the practice match; otherwise it comes
		// from the current local match.
		var match = practice != null ? practice.GetPracticeMatch() : ((TournamentModel)tm.tournamentModel).GetLocalMatch();
		return match.players.Single(p => p != User);
	}

	[Fact]
	public void SinglePlayerDealsAnEasyShuffleKeepsItOnRedealAndEndsWithTheGame()
	{
		StartBuild(ConfigBundles.DEV_SIM1);
		var tm = (SinglePlayerTournamentManager)Provided<BaseTournamentManager>();
		var shuffles = Provided<ShuffleManager>();

		// NewGameSinglePlayerPressed(true) before the second start makes it redeal the same
		// shuffle.
		tm.StartTournament(shuffles);
		ShuffleModel shuffle = tm.tournamentModel.GetCurrentShuffle();
		Assert.Contains(shuffle.shuffleType, easy);
		EventBus.Instance.Publish(new GameChannel.NewGameSinglePlayerPressed(true));
		tm.StartTournament(shuffles);
		Assert.Same(shuffle, tm.tournamentModel.GetCurrentShuffle());

		User.gameData.SetPlayerScore(52);
		var result = new EndGameResultSinglePlayer(User);
		EventBus.Instance.Publish(new GameChannel.TheGameHasFinished(result));
		Assert.Same(result, tm.GetGameResult());
		// Each start logs a started and a round start entry; the finished game counts as a won
		// round 1 and ends the tournament with a win.
		Assert.Equal(new[] { "started SinglePlayer", "round start", "started SinglePlayer", "round start", "round end 1 Won", "ended True" }, heard);
	}

	[Fact]
	public void ClassicRoundsAgainstOpponentsThenTheCooldownAfterALossAndThePracticeMatch()
	{
		StartBuild(ConfigBundles.DEV_CHA1);
		var tm = (TournamentManager)Provided<BaseTournamentManager>();
		tm.StartTournamentOrNextRound();
		var model = (TournamentModel)tm.tournamentModel;
		// A classic tournament has 8 players and 3 rounds and starts at round 0.
		Assert.Equal((8, 3, 0), (model.GetNumberOfPlayers(), model.GetNumberOfRounds(), model.GetRoundNumber()));
		Player first = Opponent(tm);

		// Winning 30 to 20 advances to round 1 against a new opponent and raises the level to 1.
		Finish(first, 30, 20);
		tm.StartTournamentOrNextRound();
		Assert.Equal(1, model.GetRoundNumber());
		Assert.NotSame(first, Opponent(tm));
		Assert.Equal(1, User.GetLevel(false));

		// Losing round 1 ends the tournament with no winner, drops the level to 0, counts one
		// tournament played and starts the 900 s cooldown.
		Finish(Opponent(tm), 10, 20);
		Assert.True(model.IsFinishedWithFinalePlayed());
		Assert.Null(model.GetTournamentWinner());
		Assert.Equal(new[] { "started Normal", "round start", "round end 0 Won", "round start", "round end 1 Lost", "ended False" }, heard);
		Assert.Equal(1, Provided<StatsManager>().GetTournamentsPlayed());
		Assert.Equal(0, User.GetLevel(false));
		Assert.InRange(tm.GetCooldownSecondsRemained(), 899, 900);
		// Moving the cooldown start 100 s back leaves 799 to 800 s.
		EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp() - 100));
		Assert.InRange(tm.GetCooldownSecondsRemained(), 799, 800);
		tm.ResetCooldown();
		Assert.Equal(0, tm.GetCooldownSecondsRemained());

		// The practice match: one round on an easy deal, which starts no cooldown.
		heard.Clear();
		// The practice match is a single round on an easy deal; losing 5 to 9 logs only its round
		// end and starts no cooldown.
		tm.StartPracticeMatch();
		var practice = (PracticeGameModel)tm.tournamentModel;
		Assert.Contains(practice.GetCurrentShuffle().shuffleType, easy);
		Finish(Opponent(tm), 5, 9);
		Assert.Same(Opponent(tm), practice.GetPracticeMatch().winner);
		Assert.Equal(new[] { "round end 0 Lost" }, heard);
		Assert.Equal(0, tm.GetCooldownSecondsRemained());
	}

	[Fact]
	public void ADrawReplaysTheRoundAndWinningTheFinalEndsWithoutCooldown()
	{
		StartBuild(ConfigBundles.DEV_CHA1);
		var tm = (TournamentManager)Provided<BaseTournamentManager>();
		tm.StartTournamentOrNextRound();
		Player first = Opponent(tm);
		// A 20 to 20 draw makes the next start replay round 0 against the same opponent.
		Finish(first, 20, 20);
		tm.StartTournamentOrNextRound();
		Assert.Equal((0, first), (tm.tournamentModel.GetRoundNumber(), Opponent(tm)));

		// Three wins take rounds 0, 1 and 2; no start follows the last one because the tournament
		// has ended.
		for (int round = 0; round < 3; round++)
		{
			Finish(Opponent(tm), 30, 20);
			if (round < 2) tm.StartTournamentOrNextRound();
		}
		Assert.Equal("ended True", heard.Last());
		Assert.Same(User, tm.versusTournament.GetTournamentWinner());
		Assert.Equal(0, tm.GetCooldownSecondsRemained());
		Assert.Equal(3, User.GetLevel(false));

		// The next start is a new tournament.
		tm.StartTournamentOrNextRound();
		Assert.Equal(0, tm.tournamentModel.GetRoundNumber());
		Assert.Equal(2, heard.Count(h => h == "started Normal"));
	}

	[Fact]
	public void NodesFollowTheFtueTheResultTheCooldownAndTheNarrowLoss()
	{
		StartBuild(ConfigBundles.DEV_CHA1);
		var tm = (TournamentManager)Provided<BaseTournamentManager>();
		var nav = new List<string>();
		EventBus.Instance.AddListener<NavigationChannel.Continue>(this, e => nav.Add("continue " + e.screen.GetType().Name));
		EventBus.Instance.AddListener<NavigationChannel.Open>(this, e => nav.Add("open " + e.screen.GetType().Name));
		EventBus.Instance.AddListener<NavigationChannel.ResetStack>(this, e => nav.Add("reset"));

		// Practice: valid until the FTUE's main step is done, so a draw can replay it.
		EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp()));
		var practiceNode = new PracticeGameNode();
		// Even with a cooldown just started, checking the node leaves the manager on a practice
		// model with no cooldown remaining.
		Assert.True(practiceNode.IsValid(null));
		Assert.IsType<PracticeGameModel>(tm.tournamentModel);
		Assert.Equal(0, tm.GetCooldownSecondsRemained());
		Assert.False(Provided<IFtueStorage>().HasFinished("main"));
		Assert.True(practiceNode.IsValid(null));
		// Marking the FTUE "main" step as finished makes the node invalid.
		Provided<IFtueStorage>().SetStepFor(FtueStorageDefaultMobile.finishedStep, "main");
		Assert.False(practiceNode.IsValid(null));
		Player opponent = Opponent(tm);
		// A 9 to 9 draw continues PracticeGameScreen, a result built with true as its third
		// argument resets the stack, and a 12 to 9 win opens GameEndMetaScreen.
		practiceNode.AtPracticeRoundEnd(new NavigationChannelTournament.TournamentRoundEnd(Finish(opponent, 9, 9), 0));
		Assert.Equal("continue PracticeGameScreen", nav[0]);
		nav.Clear();
		practiceNode.AtPracticeRoundEnd(new NavigationChannelTournament.TournamentRoundEnd(new EndGameResult(User, new List<Player> { User, opponent }, true), 0));
		Assert.Equal(new[] { "reset" }, nav);
		nav.Clear();
		practiceNode.AtPracticeRoundEnd(new NavigationChannelTournament.TournamentRoundEnd(Finish(opponent, 12, 9), 0));
		Assert.Equal(new[] { "open GameEndMetaScreen" }, nav);

		// Four kings: only after a Won4K game.
		var fourKings = new FourKingsAnimationNode();
		Assert.False(fourKings.IsValid(null));
		var board = new SolitaireBoardModel(User, new ShuffleModel(1), false);
		// Each king goes onto the first still-empty foundation; the node turns valid after a 52 to
		// 9 finish with that board and invalid once the board is gone.
		foreach (string king in new[] { "KS", "KH", "KC", "KD" })
			TestBoard.Put(board, board.pileFoundations.Values.First(f => f.GetCardsCount() == 0), king);
		Finish(opponent, 52, 9);
		Assert.True(fourKings.IsValid(null));
		User.gameData.board = null;
		Finish(opponent, 52, 9);
		Assert.False(fourKings.IsValid(null));

		// Leaderboard lose: while the cooldown runs, unless a bool decides.
		var lose = new LeaderboardLoseNode();
		// With no cooldown running, the node is valid only when given true; once a cooldown runs,
		// it is valid unless given false.
		Assert.False(lose.IsValid(null));
		Assert.True(lose.IsValid(true));
		EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp()));
		Assert.True(lose.IsValid(null));
		Assert.False(lose.IsValid(false));

		// Narrow loss shop: a loss by 3 points or fewer with no magic left, once per round.
		var flow = new NavigationTests.TestFlow();
		var narrow = new NarrowLossShopNode();
		flow.nodes["NarrowLossShopScreen"] = narrow;
		Manager.Instance.Setup(flow);
		// Losing 6 to 9 is not enough while magic remains; after 5 magic is removed, a 5 to 9 loss
		// is still too wide; a 6 to 9 loss lets the shop open.
		Finish(opponent, 6, 9);
		Assert.False(narrow.IsValid(null));
		EventBus.Instance.Publish(new Jalbelio.Currencies.CurrenciesChannel.UpdateCurrencyQuantity<Jalbelio.Currencies.Currency.Magic>(-5, Jalbelio.Currencies.CurrencyUpdateSource.ClearCooldown));
		Finish(opponent, 5, 9);
		Assert.False(narrow.IsValid(null));
		Finish(opponent, 6, 9);
		EventBus.Instance.Publish(new NavigationChannel.Open(new NarrowLossShopScreen(Manager.ScreenType.Modal)));
		Assert.NotNull(NavigationTests.OpenModal("NarrowLossShopScreen"));
		// Once the shop has opened, the node stays invalid until the next round starts.
		Assert.False(narrow.IsValid(null));
		EventBus.Instance.Publish(new NavigationChannelTournament.TournamentRoundStart());
		Assert.True(narrow.IsValid(null));
	}
}

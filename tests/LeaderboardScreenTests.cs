/*
 * Drives the leaderboard screens against the test server: StartTower registers five rivals and
 * starts the tower, EndRound and ForfeitOn set the stored score, end a round and wait for the next
 * RankUpdate, and the tests open the results, lose and last-result views and check texts, layouts
 * and timings as the clock runs. The shared fields are filled by StartTower or by the test itself,
 * so EndRound needs StartTower first and ForfeitOn needs storage set. Waits compare updates.Count
 * with a count taken before the triggering event, so an update already received is not mistaken
 * for the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlraVex;
using Jalbelio.Events;
using Jalbelio.Leaderboard;
using Jalbelio.MHResources;
using Jalbelio.Modals;
using Jalbelio.Navigation;
using Jalbelio.Tower;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AlraVex.MHNavigationChannel;
using static ShopScreenTests;

public class LeaderboardScreenTests : ServerTest
{
	/// <summary>
	/// Every RankUpdate seen on the global bus is appended here, in arrival order, once a test
	/// subscribes.
	/// </summary>
	readonly List<LeaderboardRanksServerData> updates = new List<LeaderboardRanksServerData>();
	TowerTournamentManager tm;
	PlayerStorageTowerBase storage;

	/// <summary>
	/// The tower build against the server, with five other players on 1000 to 5000 points, and its
	/// first round started.
	/// </summary>
	void StartTower()
	{
		// Each rival is posted to UserData and Ranks on the daily tower board as p1000 to p5000,
		// so a user score of 500 ranks sixth and 2500 ranks fourth, behind 5000, 4000 and 3000.
		foreach (int points in new[] { 1000, 2000, 3000, 4000, 5000 })
		{
			var form = new Dictionary<string, string> { { "game", "editor" }, { "ldb_id", "p" + points }, { "name", "p" + points }, { "type", "tower_daily" }, { "points", points.ToString() } };
			Post("/leaderboard/v2/UserData", form);
			Post("/leaderboard/v2/Ranks", form);
		}
		// The bundle is set before the module and scene starters are created, and the listener is
		// added before running so the first rank fetch is caught.
		ConfigMain.configBundle = ConfigBundles.DEV_TOW1;
		Manager.Instance.Setup(new NavigationTests.TestFlow());
		new GameObject("MHModules").AddComponent<MHModulesStarter>();
		new GameObject("SceneStarter").AddComponent<SceneStarter>();
		EventBus.Instance.AddListener<LeaderboardChannel.RankUpdate>(this, e => updates.Add(e.ranks));
		RunUntil(() => updates.Count == 1);
		// The cast throws if the provided tournament manager is not the tower one.
		tm = (TowerTournamentManager)Provided<BaseTournamentManager>();
		storage = Provided<PlayerStorageTowerBase>();
		tm.StartTournamentOrNextRound(Provided<ShuffleManager>());
	}

	/// <summary>
	/// Ends the round won or lost on that tower score and waits for the ranks it sends.
	/// </summary>
	void EndRound(int score, bool win)
	{
		Player user = Provided<UserManager>().userPlayer;
		storage.ScoreCurrentMemory = score;
		user.gameData.SetPlayerScore(win ? 52 : 50);
		// Taken before publishing, so the wait below needs a newer update; after a win the next
		// round is started, so consecutive calls play consecutive rounds.
		int count = updates.Count;
		EventBus.Instance.Publish(new GameChannel.TheGameHasFinished(new EndGameResultTower(user, tm.modelAsTower.GetRoundNumber())));
		RunUntil(() => updates.Count > count);
		if (win) tm.StartTournamentOrNextRound(Provided<ShuffleManager>());
	}

	static GameObject OpenLeaderboard(object args = null)
	{
		// Returns null when no modal of that name exists after 0.1 s, which is how a results
		// screen that declined to open shows up.
		EventBus.Instance.Publish(new NavigationChannel.Open(new GameResultsScreen(Manager.ScreenType.Modal), args));
		Run(0.1f);
		return GameObject.Find("Navigation").GetComponentsInChildren<ModalViewModel>().LastOrDefault(m => m.name == "Modal GameResultsScreen")?.gameObject;
	}

	static string Text(GameObject modal, string path)
	{
		// Paths are relative to the ranks view model; a path that is not found makes GetComponent
		// run on null and throw.
		return modal.GetComponentInChildren<TowerLeaderboardRanksViewModel>().transform.Find(path).GetComponent<Text>().text;
	}

	[Fact]
	public void TheTowerLeaderboardShowsItsLayoutsPlaysTheClimbAndHidesItself()
	{
		// Half past noon on the server, so the timer shows minutes, which change within a minute.
		server.clockOffset = DateTime.UtcNow.Date.AddHours(12.5) - DateTime.UtcNow;
		StartTower();
		// Navigation is set up again after StartTower so that GameResultsScreen is handled by the
		// tower leaderboard node.
		var flow = new NavigationTests.TestFlow();
		flow.nodes["GameResultsScreen"] = new TowerLeaderboardNode();
		Manager.Instance.Setup(flow);

		// Asked for before any points: no wins, the first place shown; it stays until closed.
		GameObject modal = OpenLeaderboard(true);
		// Six seconds on, the modal opened with an argument is still there, unlike the later ones
		// that go by themselves.
		Run(6f);
		var ranks = modal.GetComponentInChildren<TowerLeaderboardRanksViewModel>();
		Assert.True(ranks.IsErrorNoWinsActiveOnScreen());
		Assert.Equal("5000", Text(modal, "ErrorNoWins/FirstPosition/Score"));
		Text timer = modal.GetComponentInChildren<LeaderboardTimerView>().transform.Find("DaysHoursMinsSecs").GetComponent<Text>();
		string before = timer.text;
		Run(61f);
		Assert.NotEqual(before, timer.text);
		Tap(modal.GetComponent<ModalViewModel>().closeButton);
		Run(0.5f);
		// Unity's equality reports a destroyed object as null while the C# reference is still set,
		// hence == null rather than Assert.Null.
		Assert.True(modal == null);

		// A win without a score is not shown; a win on 500 shows the sixth place in the normal
		// layout, then hides itself.
		EndRound(0, true);
		// A won round that ended on 0 gives no screen, so the helper returns null.
		Assert.Null(OpenLeaderboard());
		EndRound(500, true);
		modal = OpenLeaderboard();
		Run(0.5f);
		// The win layout's Elements group is active; Row-1 holds the leader's 5000 and Row2 the
		// rank 6 that 500 earns below all five rivals.
		Assert.True(modal.transform.Find("Content").GetChild(0).Find("leaderboard_ranks_win").GetChild(0).Find("Elements").gameObject.activeSelf);
		Assert.Equal(("5000", "6"), (Text(modal, "Elements/Row-1/Score"), Text(modal, "Elements/Row2/Rank")));
		// 0.5 plus 4.5 seconds: the modal has gone by five seconds after opening.
		Run(4.5f);
		Assert.True(modal == null);

		// Climbing to fourth: the user's row moves up a slot, from 6th on 500 to 4th on 2500.
		EndRound(2500, true);
		modal = OpenLeaderboard();
		Run(0.5f);
		// Before the climb Row1 still shows the previous 6th on 500 at y −150; 2.5 s later it
		// shows 4th on 2500 back at y 0.
		Assert.Equal(("6", "500"), (Text(modal, "Elements/Row1/Rank"), Text(modal, "Elements/Row1/Score")));
		Transform userRow = modal.GetComponentInChildren<TowerLeaderboardRanksViewModel>().transform.Find("Elements/Row1");
		Assert.Equal(-150f, userRow.localPosition.y);
		Run(2.5f);
		Assert.Equal(("4", "2500", 0f), (Text(modal, "Elements/Row1/Rank"), Text(modal, "Elements/Row1/Score"), userRow.localPosition.y));
		Run(4.5f);
		Assert.True(modal == null);

		// First: the top four layout with the crown; after a loss it shows too.
		EndRound(6000, false);
		// 6000 beats the 5000 leader, so even after a loss the top-four layout opens with the
		// crown on Row0.
		modal = OpenLeaderboard();
		Run(4f);
		Assert.Equal(("1", true), (Text(modal, "ElementsTopFour/Row0/Rank"), modal.GetComponentInChildren<TowerLeaderboardRanksViewModel>().transform.Find("ElementsTopFour/Row0/Crown").gameObject.activeSelf));
	}

	[Fact]
	public void TheFloorsClimbARoundTheMultiplierFollowsAndYesterdaysResultShowsOnce()
	{
		// Two wins, the second on 900, leave floors 2 to 4 built, each with a stair letter, and
		// the multiplier at x3.
		StartTower();
		EndRound(700, true);
		EndRound(900, true);
		GameObject tower = (GameObject)UnityEngine.Object.Instantiate(ResourceLoader.LoadPrefab("TowerCommonSkin", "Tower"));
		Run(0.1f);
		// Lists every floor, inactive ones with a leading dash, from lowest to highest parent y,
		// as number plus stair position, for example 2A 3B 4C.
		Func<string> floors = () => string.Join(" ", tower.GetComponentsInChildren<TowerFloorVM>(true).OrderBy(f => f.transform.parent.localPosition.y).Select(f => (f.gameObject.activeSelf ? "" : "-") + f.floorNumber + f.blueprintLayout.myStairPosition));
		string built = floors();
		Assert.Matches("^2[ABC] 3[ABC] 4[ABC]$", built);
		Assert.Equal("x3", tower.transform.Find("Multiplier").GetComponent<Text>().text);

		bool climbed = false;
		EventBus.Instance.AddListener<TowerChannel.ElevatorUpFinished>(this, e => climbed = true);
		EventBus.Instance.Publish(new TowerChannel.StartElevatorUp());
		Run(1.1f);
		Assert.True(climbed);
		// Dropping the first three characters removes the lowest floor token, so after the climb
		// the old upper floors come first and a fifth floor ends the list.
		Assert.StartsWith(built.Substring(3), floors());
		Assert.Matches(" 5[ABC]$", floors());
		// Only active floors are returned here, and each is back at local y 0.
		foreach (TowerFloorVM floor in tower.GetComponentsInChildren<TowerFloorVM>())
		{
			Assert.Equal(0f, floor.transform.localPosition.y);
		}

		// A day later the last result shows once.
		server.clockOffset = TimeSpan.FromDays(1);
		// The day change makes the 900 result yesterday's; it ranked 6th below the five rivals.
		EndRound(100, true);
		var toasts = new List<string>();
		// A separate bus stands in for the board, so only the toast's open and close events are
		// recorded.
		var board = new EventBus();
		board.AddListener<BoardChannel.ToastMessageOpened>(this, e => toasts.Add("opened"));
		board.AddListener<BoardChannel.ToastMessageClosed>(this, e => toasts.Add("closed"));
		var toast = ((GameObject)UnityEngine.Object.Instantiate(ResourceLoader.LoadPrefab("TowerLeaderboard", "LastResult"))).GetComponent<TowerLeaderboardLastResult>();
		// Init returns true when there is a result to show; the toast is in place at y 0 after 2 s
		// and destroyed by 5.5 s.
		Assert.True(toast.Init(board));
		Assert.Equal("Yesterday: #6 with 900 points", toast.text.text);
		Run(2f);
		Assert.Equal(0f, toast.GetComponent<RectTransform>().anchoredPosition.y);
		Run(3.5f);
		Assert.True(toast == null);
		toast = ((GameObject)UnityEngine.Object.Instantiate(ResourceLoader.LoadPrefab("TowerLeaderboard", "LastResult"))).GetComponent<TowerLeaderboardLastResult>();
		// A second toast is refused, and across both toasts the bus sees one open and two closes.
		Assert.False(toast.Init(board));
		Assert.Equal(new[] { "opened", "closed", "closed" }, toasts);
	}

	[Fact]
	public void TheLoseScreenSlidesInLastWeeksResultWhenThisWeekHasNoWins()
	{
		ConfigMain.configBundle = ConfigBundles.DEV_CHA1;
		var flow = new NavigationTests.TestFlow();
		flow.nodes["LeaderboardLoseScreen"] = new LeaderboardLoseNode();
		Manager.Instance.Setup(flow);
		new GameObject("MHModules").AddComponent<MHModulesStarter>();
		new GameObject("SceneStarter").AddComponent<SceneStarter>();
		EventBus.Instance.AddListener<LeaderboardChannel.RankUpdate>(this, e => updates.Add(e.ranks));
		LeaderboardBase ldb = Provided<LeaderboardBase>();
		// Each wait also requires rankRequestInprogress to be cleared before the next tournament
		// end is published.
		RunUntil(() => updates.Count == 1 && !ldb.rankRequestInprogress);
		// One win this week, then seven days on a loss, so this week has no wins and last week
		// holds one win at #1.
		EventBus.Instance.Publish(new TournamentChannel.TournamentEnded(true));
		RunUntil(() => updates.Count == 2 && !ldb.rankRequestInprogress);
		server.clockOffset = TimeSpan.FromDays(7);
		EventBus.Instance.Publish(new TournamentChannel.TournamentEnded(false));
		RunUntil(() => updates.Count == 3);

		// The cooldown starts now, and the timer it drives is matched below as two units of days,
		// hours or minutes.
		EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp()));
		EventBus.Instance.Publish(new NavigationChannel.Open(new LeaderboardLoseScreen(Manager.ScreenType.Modal)));
		Run(0.6f);
		Transform modal = NavigationTests.OpenModal("LeaderboardLoseScreen").GetComponent<ModalViewModel>().myContentGO.transform.GetChild(0);
		Assert.Equal((true, false), (modal.Find("Reset/Slide1").gameObject.activeSelf, modal.Find("Reset/Slide2").gameObject.activeSelf));
		Assert.Equal("Last week you won 1 tournaments and finished #1", modal.Find("Reset/Slide1/ResetPanel/Text").GetComponent<Text>().text);
		Assert.True(modal.GetComponentInChildren<LeaderboardRanksViewModel>().IsErrorNoWinsActiveOnScreen());
		Assert.Equal(170f, modal.Find("Reset/TimerSlot").localPosition.y);
		Assert.Matches(@"^\d+[dh] \d+[hm]$", modal.GetComponentInChildren<LeaderboardTimerView>().transform.Find("DaysHoursMinsSecs").GetComponent<Text>().text);

		// Next slides last week's result out; only its end shows the cost slide.
		Tap(modal.Find("Reset/Slide1/NextButton"));
		// Slide2 stays hidden 0.1 s in and is shown once Slide1 has moved to x −1200, checked at
		// 0.4 s.
		Run(0.1f);
		Assert.False(modal.Find("Reset/Slide2").gameObject.activeSelf);
		Run(0.3f);
		Assert.Equal((-1200f, true), (modal.Find("Reset/Slide1").localPosition.x, modal.Find("Reset/Slide2").gameObject.activeSelf));
	}

	/// <summary>
	/// Closes the tower game on that score, a loss, and runs until its ranks are back and the next game has started.
	/// </summary>
	void ForfeitOn(int score)
	{
		storage.ScoreCurrentMemory = score;
		// Both counts are taken before the tap; deal lines come from console output, which the
		// base class collects into logs.
		int count = updates.Count, deals = logs.Count(l => l.StartsWith("[GameModal] Deal"));
		Tap(UnityEngine.Object.FindObjectOfType<GameModalKlondike>().GetComponentInParent<ModalViewModel>().closeButton);
		// Waits for a newer rank update and a newer deal line, meaning the loss was sent and the
		// next game dealt.
		RunUntil(() => updates.Count > count && logs.Count(l => l.StartsWith("[GameModal] Deal")) > deals);
		Run(0.5f);
	}

	[Fact]
	public void ATowerGameStartsWithYesterdaysResultOnce()
	{
		ConfigMain.configBundle = ConfigBundles.DEV_TOW1;
		new GameObject("MHModules").AddComponent<MHModulesStarter>();
		new GameObject("SceneStarter").AddComponent<SceneStarter>();
		EventBus.Instance.AddListener<LeaderboardChannel.RankUpdate>(this, e => updates.Add(e.ranks));
		// The manager starter runs the normal flow here, so the game modal and its close button
		// are the ones the app itself opens.
		new GameObject("ManagerStarter").AddComponent<ManagerStarter>();
		RunUntil(() => updates.Count == 1);
		storage = Provided<PlayerStorageTowerBase>();
		// A forfeit on the same day as the 900 shows no last-result toast.
		ForfeitOn(900);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TowerLeaderboardLastResult>());

		// The next day's first game shows yesterday's result, then it goes; the game after doesn't.
		server.clockOffset = TimeSpan.FromDays(1);
		// The next day's first forfeit brings a toast for the 900 from the day before, gone by 5.5
		// s; the game after that shows none.
		ForfeitOn(0);
		var toast = UnityEngine.Object.FindObjectOfType<TowerLeaderboardLastResult>();
		Assert.Equal("Yesterday: #1 with 900 points", toast.text.text);
		Run(5.5f);
		Assert.True(toast == null);
		ForfeitOn(0);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TowerLeaderboardLastResult>());
	}

	[Fact]
	public void TheTowerRanksWithoutDataStillFinishTheirAnimation()
	{
		// With no rank data and no run time passing before the check, the drag animation reports
		// its finish exactly once during the call.
		var ranks = ((GameObject)UnityEngine.Object.Instantiate(ResourceLoader.LoadPrefab("TowerLeaderboardRanks", "Ranks"))).GetComponent<TowerLeaderboardRanksViewModel>();
		ranks.Init();
		int finished = 0;
		ranks.AtSlotAnimationsFinished.AddListener(() => finished++);
		ranks.TriggerSlotDragAnimation();
		Assert.Equal(1, finished);
	}
}

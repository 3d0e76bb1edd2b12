/*
 * Exercises the weekly and tower leaderboard managers against the test server: sending user data
 * and ranks, retrying after failed requests, carrying pending points across versions, building
 * animated rank rows and refusing to send without a CIL document. The constructor subscribes to
 * RankUpdate before any manager is made, so updates holds every rank result in order. TowerStorage
 * is an in-memory PlayerStorageTowerBase handed to the tower manager through the sticky channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlraVex;
using Jalbelio.CIL;
using Jalbelio.Events;
using Jalbelio.Leaderboard;
using Xunit;

public class LeaderboardTests : ServerTest
{
	const LeaderboardTypes.Types weekly = LeaderboardTypes.Types.GLOBAL_WEEKLY;
	readonly List<LeaderboardRanksServerData> updates = new List<LeaderboardRanksServerData>();

	class TowerStorage : PlayerStorageTowerBase
	{
		public override int ScoreCurrentMemory { get; set; }
		public override int ScoreCurrentCache { get; set; }
		public override int ScoreAllTimeHigh { get; set; }
		public override double ScoreLifetimeSum { get; set; }
		public override int RankAllTimeHigh { get; set; }
		public override int RoundCurrent { get; set; }
		public override int RoundStarted { get; set; }
		public override int TowerSeed { get; set; }
		public override int RoundAllTimeHigh { get; set; }
	}

	public LeaderboardTests()
	{
		EventBus.Instance.AddListener<LeaderboardChannel.RankUpdate>(this, e => updates.Add(e.ranks));
	}

	/// <summary>
	/// Builds the global weekly form posted for a fake player; the id doubles as its name.
	/// </summary>
	static Dictionary<string, string> Form(string id, int points)
	{
		return new Dictionary<string, string> { { "game", "editor" }, { "ldb_id", id }, { "name", id }, { "type", "global_weekly" }, { "points", points.ToString() } };
	}

	[Fact]
	public void WeeklyLeaderboardSendsWinsStoresVersionsAndRetries()
	{
		// Without a server the identity send fails; the next game start sends it again.
		PointAt(deadUrl);
		var ldb = new LeaderboardManager();
		new UserManager();
		// Waits for the failed identity request to finish before checking that no connection was
		// made.
		RunUntil(() => !Get<bool>(ldb, "dataRequestInProgress"));
		Assert.False(ldb.connectionEstablied);
		PointAt(server.url);
		// A game start with no bus and no players is enough to trigger the resend.
		EventBus.Instance.Publish(new GameChannel.StartGame(null, null));
		RunUntil(() => updates.Count == 1);
		Assert.False(updates[0].UserIsInLeaderboard());
		int week = updates[0].GetCurrentVersion();
		// The fetched version is stored under this pref key, which the pending points are read
		// against.
		Assert.Equal(week, (int)MHPlayerPrefs.GetPref(PrefType.INT, "ldb_last_known_version_GLOBAL_WEEKLY", 0));

		EventBus.Instance.Publish(new TournamentChannel.TournamentEnded(true));
		RunUntil(() => updates.Count == 2);
		// A win adds one point for the current version.
		Assert.Equal(1, updates[1].GetCurrentVersionPoints());

		// A failed fetch puts its point back on the counter; a week later the next fetch sends it.
		PointAt(deadUrl);
		EventBus.Instance.Publish(new TournamentChannel.TournamentEnded(true));
		RunUntil(() => !ldb.rankRequestInprogress);
		// The point from the failed fetch is back in the pending counter, read by name from the
		// manager.
		Assert.Equal(1, Get<int>(ldb, "GetPointsToIncrement", weekly));
		PointAt(server.url);
		server.clockOffset = TimeSpan.FromDays(7);
		EventBus.Instance.Publish(new TournamentChannel.TournamentEnded(false));
		RunUntil(() => updates.Count == 3);
		var ranks = updates[2];
		// The new week's version counts the carried point; last week keeps rank 1 on 1 point,
		// which gives a reward quantity of 3 until cleared.
		Assert.Equal((week + 1, 1), (ranks.GetCurrentVersion(), ranks.GetCurrentVersionPoints().Value));
		Assert.Equal((week, 1, 1), (ranks.GetLastVersionVersion(), ranks.GetLastVersionRank(), ranks.GetLastVersionPoints()));
		Assert.Equal(3, ldb.GetLastVersionRewardQuantity(weekly));
		ldb.ClearLastVersionReward(weekly);
		Assert.Equal(0, ldb.GetLastVersionRewardQuantity(weekly));
	}

	[Fact]
	public void TowerLeaderboardSendsTheStoredScoreUnderTheCilId()
	{
		ConfigMain.configBundle = ConfigBundles.DEV_TOW1;
		var storage = new TowerStorage { ScoreCurrentMemory = 1200 };
		// The storage is published sticky before the managers exist, so the tower manager finds it
		// with its 1200 points.
		EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase>(storage));
		new UserManager();
		var ldb = new TowerLeaderboardManager();
		var cil = new CILManager();
		RunUntil(() => updates.Count == 1);
		Assert.Equal(cil.currentDocument.cilID, Get<string>(ldb, "ldbIdentifier"));
		Assert.Equal(1200, updates[0].GetCurrentVersionPoints());

		// The round end is published only after the fake player's ranks update has logged success.
		ldb.CreateFakeUnbeatablePlayer();
		RunUntil(() => logs.Exists(l => l.Contains("RanksUpdate with success")));
		storage.ScoreCurrentMemory = 3400;
		EventBus.Instance.Publish(new NavigationChannelTournament.TournamentRoundEnd(null, 2));
		RunUntil(() => updates.Count == 2);
		var ranks = (TowerLeaderboardRanksServerData)updates[1];
		Assert.Equal(3400, ranks.GetCurrentVersionPoints());
		// With the fake 100000 first, 3400 is second, so the user is in the top four and the
		// four-row list holds just those two scores.
		Assert.Equal((100000, 2), (ranks.leaderboardFirstPlace.points, ranks.topRank));
		Assert.True(ranks.UserIsInTopFour());
		Assert.Equal(new[] { 100000, 3400 }, ranks.modalRanks4.Select(r => r.points));
	}

	[Fact]
	public void RankRowsAnimateTheUsersClimb()
	{
		// UserData is posted with 0 and Ranks with the points; a further Ranks post adds to the
		// total, so me's extra 2 on top of 1 make 3.
		foreach (var (id, points) in new[] { ("a", 3), ("b", 2), ("c", 1), ("me", 1) })
		{
			Post("/leaderboard/v1/UserData", Form(id, 0));
			Post("/leaderboard/v1/Ranks", Form(id, points));
		}
		// me goes from 4th with 1 point to 2nd with 3, passing b and c.
		var ranks = new LeaderboardRanksServerData(weekly, Post("/leaderboard/v1/Ranks", Form("me", 2)).GetResponseAsJSON(), true);
		Assert.True(ranks.UserIsInLeaderboardAndHasRankUpAnimation());
		var rows = ranks.modalRanks3;
		Assert.Equal(new[] { "a", "me", "b" }, rows.Select(r => r.name));
		// me is drawn 4th on 1 at slot 2 before and 2nd on 3 at slot 1 after; b starts as 2nd on 2
		// at slot 2, and a is 1st with oldRank 0 at slot 0.
		Assert.Equal((4, 1, 2), (rows[1].visibleRankBeforeAnim, rows[1].visiblePointsBeforeAnim, rows[1].orderInModalBeforeAnim));
		Assert.Equal((2, 3, 1), (rows[1].visibleRankAfterAnim, rows[1].visiblePointsAfterAnim, rows[1].orderInModalAfterAnim));
		Assert.Equal((2, 2, 1), (rows[2].visibleRankBeforeAnim, rows[2].visiblePointsBeforeAnim, rows[2].orderInModalBeforeAnim));
		Assert.Equal((1, 0, 0), (rows[0].visibleRankBeforeAnim, rows[0].oldRank, rows[0].orderInModalBeforeAnim));

		// The dummy player is built once and reused, named after the row with _ldb and flagged as
		// a leaderboard player.
		Player dummy = rows[0].GetDummyPlayer();
		Assert.Same(dummy, rows[0].GetDummyPlayer());
		Assert.Equal(("a_ldb", true), (dummy.name, dummy.isLdbPlayer));
	}

	[Fact]
	public void PendingPointsBelongToTheirVersionAndNeverReadBelowZero()
	{
		var ldb = new LeaderboardManager();
		// Deducting 2 from nothing reads 0, and adding 3 afterwards reads 3, so the deduction left
		// no negative balance behind.
		ldb.AddOrDeductPointsToIncrement(weekly, -2);
		Assert.Equal(0, Get<int>(ldb, "GetPointsToIncrement", weekly));
		ldb.AddOrDeductPointsToIncrement(weekly, 3);
		Assert.Equal(3, Get<int>(ldb, "GetPointsToIncrement", weekly));
		// Changing the last known version hides the 3, which belonged to the earlier version.
		MHPlayerPrefs.SetPref(PrefType.INT, "ldb_last_known_version_GLOBAL_WEEKLY", 5);
		Assert.Equal(0, Get<int>(ldb, "GetPointsToIncrement", weekly));
	}

	[Fact]
	public void TowerSendsNothingBeforeThePlayerDocument()
	{
		var ldb = new TowerLeaderboardManager();
		new UserManager();
		// With no CIL document the send returns without starting a request and logs its abort.
		ldb.SendUserDataToServer();
		Assert.False(Get<bool>(ldb, "dataRequestInProgress"));
		Assert.Contains(logs, l => l.Contains("Aborting update - no CIL"));
	}
}

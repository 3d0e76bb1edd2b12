/*
 * Tests the tower tournament mode by starting a tower build, playing rounds through game start and
 * finish events on the event bus, and checking the round, seed, deal and scores held in the
 * manager's model and in player storage. The first test clears the bus singleton and unloads the
 * module bundle to act as a restart, then starts again over the same storage. The second listens
 * for the server-data event and publishes identity documents to see which ones reset the tower.
 */
using System.Linq;
using System.Reflection;
using AlraVex;
using Jalbelio.Base;
using Jalbelio.CIL;
using Jalbelio.Events;
using Jalbelio.Tower;
using SimpleJSON;
using Xunit;

public class TowerTests : TournamentTest
{
	TowerTournamentManager tm;
	PlayerStorageTowerBase storage;

	/// <summary>
	/// Must run before PlayRound, which reads tm; it fills tm and storage from the provided
	/// services, then asks the manager to start.
	/// </summary>
	void StartTower()
	{
		StartBuild(ConfigBundles.DEV_TOW1);
		tm = (TowerTournamentManager)Provided<BaseTournamentManager>();
		storage = Provided<PlayerStorageTowerBase>();
		tm.StartTournamentOrNextRound(Provided<ShuffleManager>());
	}

	// A game of the current round in which the user sends an ace to a foundation, then wins or loses.
	void PlayRound(bool win)
	{
		var board = new SolitaireBoardModel(User, new ShuffleModel(1), false);
		EventBus.Instance.Publish(new GameChannel.StartGame(board.myBus, null));
		var ace = TestBoard.Put(board, board.pilesTableau[0], "AS");
		TestBoard.Move(board, ace, board.pilesTableau[0], board.pileFoundations[CardSuit.SPADE]);
		// The test treats 52 as a won round and 50 as a lost one.
		User.gameData.SetPlayerScore(win ? 52 : 50);
		EventBus.Instance.Publish(new GameChannel.TheGameHasFinished(new EndGameResultTower(User, tm.modelAsTower.GetRoundNumber())));
	}

	void NewIdentity(string projectFields)
	{
		// Builds a minimal identity document whose one project entry takes the given raw JSON,
		// e.g. {"ai_level": "3"}.
		var document = JSON.Parse("{\"data\": {\"cil_id\": \"c1\", \"projects\": {\"DEV_CHA1\": " + projectFields + "}}}");
		EventBus.Instance.Publish(new CilEventChannel.NewIdentity(null, new CILDocument(document, "DEV_CHA1")));
	}

	[Fact]
	public void TheTowerClimbsOnWinsRestartsOnALossAndSurvivesARestart()
	{
		UnityEngine.Random.InitState(1);
		StartTower();
		int seed = tm.modelAsTower.GetTowerSeed();
		tm.StartTournamentOrNextRound(Provided<ShuffleManager>());
		Assert.Equal(new[] { "started Tower", "round start" }, heard);

		// A win climbs a round; round 1 counts x1, round 2 x2.
		PlayRound(true);
		tm.StartTournamentOrNextRound(Provided<ShuffleManager>());
		PlayRound(true);
		tm.StartTournamentOrNextRound(Provided<ShuffleManager>());
		// Two wins give round 3 and score 1×1 + 1×2 = 3.
		Assert.Equal((3, 3), (tm.modelAsTower.GetRoundNumber(), storage.ScoreCurrentMemory));
		// The multiplier follows the round up to round 3 but is 10 at round 14, not 14.
		Assert.Equal(new[] { 1, 3, 10 }, new[] { 1, 3, 14 }.Select(round => MHModel.GetMHModule<TowerScoreMHModule>().GetMultiplier(round)));
		int deal = tm.modelAsTower.GetCurrentShuffle().GetValue();

		// After a restart the same round goes on, unannounced, with the same deal and score.
		typeof(EventBus).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Together with nulling the bus singleton just above, this makes StartTower rebuild all
		// services, so only what storage kept carries over.
		MHModuleBundle.Unload();
		heard.Clear();
		StartTower();
		Assert.Empty(heard);
		Assert.Equal((3, seed, deal, 3), (tm.modelAsTower.GetRoundNumber(), tm.modelAsTower.GetTowerSeed(), tm.modelAsTower.GetCurrentShuffle().GetValue(), storage.ScoreCurrentMemory));

		// A loss ends the tower: round 1 on a new seed, no score.
		PlayRound(false);
		Assert.Equal(new[] { "round end 3 Lost", "ended False" }, heard);
		// The current score drops to 0 while the all-time high stays at 6.
		Assert.Equal((1, 0, 0, 6), (tm.modelAsTower.GetRoundNumber(), storage.RoundStarted, storage.ScoreCurrentMemory, storage.ScoreAllTimeHigh));
		Assert.NotEqual(seed, tm.modelAsTower.GetTowerSeed());
		tm.StartTournamentOrNextRound(Provided<ShuffleManager>());
		// Skip(2) passes over the two loss announcements still in the list.
		Assert.Equal(new[] { "started Tower", "round start" }, heard.Skip(2));
	}

	[Fact]
	public void TheTowerIsMirroredIntoTheDocumentAndANewIdentityWithCustomDataResetsIt()
	{
		UnityEngine.Random.InitState(1);
		StartTower();
		PlayerPropertiesChannel.TowerServerDataUpdated mirrored = null;
		// Only the latest mirrored event is kept.
		EventBus.Instance.AddListener<PlayerPropertiesChannel.TowerServerDataUpdated>(this, e => mirrored = e);
		PlayRound(true);
		int seed = storage.TowerSeed;
		Assert.Equal(("tower", 2), (mirrored.documentKey, mirrored.data["round_current"].AsInt));
		NewIdentity("{\"ai_level\": \"3\"}");
		// An identity without custom_data leaves round 2 and score 1 as they were.
		Assert.Equal((2, 1), (storage.RoundCurrent, storage.ScoreCurrentMemory));

		NewIdentity("{\"custom_data\": \"{}\"}");
		Assert.Equal((1, 0), (storage.RoundCurrent, storage.ScoreCurrentMemory));
		Assert.NotEqual(seed, storage.TowerSeed);
		// The reset is mirrored too: the last event carries score 0 and the new seed.
		Assert.Equal((0, storage.TowerSeed), (mirrored.data["score_current"].AsInt, mirrored.data["tower_seed"].AsInt));
	}
}

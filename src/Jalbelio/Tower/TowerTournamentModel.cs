/*
 * Keeps the tower run's progress in player storage: the current round, the tower seed and the last
 * round announced as started. Rounds advance after a win and everything restarts after a loss.
 * Storage must be provided before any getter is used.
 */
using System;

using Jalbelio.Base;
using Jalbelio.Events;

using AlraVex;

namespace Jalbelio.Tower
{
	public class TowerTournamentModel : MHModel, AlraVex.ITournament
	{
		protected ShuffleModel shuffleModel;
		protected EndGameResultTower lastResult;

		protected PlayerStorageTowerBase storage;

		public TowerTournamentModel() : base() {

			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase>>(this, (e) => {
				storage = e.instance;
			});
		}

		//*************************************************
		// Interface stuff
		//*************************************************
		public void Init(ShuffleManager shuffleManager)
		{
            // The shuffle seed is the tower seed plus the round number, e.g. seed 42 on round 3
            // passes 45.
            shuffleModel = shuffleManager.GetRandomShuffleModelForGame(GetRoundNumber(), GetTournamentType(), GetTowerSeed() + GetRoundNumber());
        }

		public TournamentType GetTournamentType()
		{
			return TournamentType.Tower;
		}

		public int GetNumberOfPlayers()
		{
			return 1;
		}

		public int GetNumberOfRounds()
		{
			throw new UnityEngine.UnityException("Not implemented - infinite rounds!");
		}

		public int GetRoundNumber()
		{
			return storage.RoundCurrent;
		}

		public bool IsFinishedWithFinalePlayed()
		{
			// Valid only after AfterRoundFinish has stored a result.
			return lastResult.IsAnyLose();
		}

		public ShuffleModel GetCurrentShuffle()
		{
			return shuffleModel;
		}

		public void AfterRoundFinish(EndGameResultTower lastResult)
		{
			this.lastResult = lastResult;

			if (IsFinishedWithFinalePlayed()) 
				 Restart();
			else
				 storage.RoundCurrent++;
		}

		public void Restart()
		{
			storage.RoundCurrent = 1;
			// Range with int arguments excludes the upper bound, so seeds fall in 1..9999.
			storage.TowerSeed = UnityEngine.Random.Range(1, 10000);

			Log("Reset Round and tower seed ");
		}

		public int GetTowerSeed()
		{
			return storage.TowerSeed;
		}
		public int GetRoundStarted() { return storage.RoundStarted; }
		public void SetRoundStarted(int newValue) { storage.RoundStarted = newValue; }
	}
}

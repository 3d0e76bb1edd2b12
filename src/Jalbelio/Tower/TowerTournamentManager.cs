/*
 * Drives the endless tower tournament, where a won game moves to the next round and a loss ends
 * the run. The constructor subscribes to game and identity events, caches the user player, score
 * and leaderboard from provider events, creates the tower model, and publishes itself as
 * tournament manager. StartTournamentOrNextRound prepares the shuffle and uses the stored
 * started-round mark so that start events fire only once per tournament and once per round.
 * AtGameFinished passes the result to the model first, then publishes the round-end, elevator and
 * tournament-end events.
 */
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Leaderboard;
using AlraVex;

namespace Jalbelio.Tower
{
	public class TowerTournamentManager : BaseTournamentManager
	{
		private EndGameResultTower lastGameResult;

		protected LeaderboardBase leaderboard;

		protected Player localPlayer;

		private bool gameStarted = false;

		public TowerTournamentManager() : base() {

			AddGameListeners();

			tournamentModel = modelAsTower = new TowerTournamentModel();

			EventBus.Instance.Publish<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(new StickyChannel.ProviderRequestAsync<BaseTournamentManager>(this));
		}

		public TowerTournamentModel modelAsTower
		{
			get;
			private set;
		}

		public PlayerScoreTower playerScore { get; private set; }

		public void StartTournamentOrNextRound(ShuffleManager shuffleManager)
		{
			modelAsTower.Init(shuffleManager);

			// A RoundStarted value of 0 means no tournament is running; AtGameFinished sets it
			// back to 0 after a loss.
			if (modelAsTower.GetRoundStarted() == 0)
			{
				Log("Tournament Started");
				EventBus.Instance.Publish<TournamentChannel.TournamentStarted>(new TournamentChannel.TournamentStarted(TournamentType.Tower));
			}

			// Fires only for a round that has not yet started, e.g. round 3 with RoundStarted 2.
			// Reopening with RoundStarted already at 3 sets up the shuffle again without a second
			// round-start event.
			if (modelAsTower.GetRoundNumber() > modelAsTower.GetRoundStarted())
			{
				Log("Round Started");
				EventBus.Instance.Publish<NavigationChannelTournament.TournamentRoundStart>(new NavigationChannelTournament.TournamentRoundStart());
				modelAsTower.SetRoundStarted(modelAsTower.GetRoundNumber());
			}

			Log("Tower seed : " + modelAsTower.GetTowerSeed() +" Round : " + modelAsTower.GetRoundNumber() + " shuffleID : " + modelAsTower.GetCurrentShuffle().GetValue());
		}

		void AddGameListeners()
		{
			EventBus.Instance.AddListener<GameChannel.StartGame>(this, AtGameStarted);
			EventBus.Instance.AddListener<GameChannel.TheGameHasFinished>(this, AtGameFinished);

			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, (e) => {
				localPlayer = e.instance.userPlayer;
				playerScore = new PlayerScoreTower(e.instance.userPlayer);
			});
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<LeaderboardBase>>(this, (e) => {
				leaderboard = e.instance;
			});

			EventBus.Instance.AddListener<CIL.CilEventChannel.NewIdentity>(this, AtNewIdentity);
		}

		void RemoveGameListeners()
		{
			EventBus.Instance.RemoveAllListeners(this);
		}

		private void AtGameStarted(GameChannel.StartGame e)
		{
			//there was a case where it barely happened that gameresult was kinda bugged and the non event concluded it was game won last turn
			lastGameResult = null;

			gameStarted = true;
		}

		private void AtGameFinished(GameChannel.TheGameHasFinished e)
		{
			gameStarted = false;
			lastGameResult = e.gameResult as EndGameResultTower;

			if (lastGameResult == null)
			{ 
				UnityEngine.Debug.LogError("Tower Tournament manager received other GameResult, maybe is from another game?");
				return;
			}

            var endGameResult = e.gameResult as EndGameResultTower;

			// The model advances or restarts before the round-end event is built, so listeners
			// receive the updated model.
			modelAsTower.AfterRoundFinish(endGameResult);

			EventBus.Instance.Publish<NavigationChannelTournament.TournamentRoundEnd>(new NavigationChannelTournament.TournamentRoundEnd(e.gameResult, endGameResult.level, tournamentModel));

			if (endGameResult.IsAnyWin())
			{
                PlayerAILevelHelper.UpdatePlayerRealLevelAtWon(localPlayer);
                EventBus.Instance.Publish<TowerChannel.StartElevatorUp>(new TowerChannel.StartElevatorUp());
            }

			// After a loss the score is reset, the tournament end is published with false, and
			// RoundStarted goes back to 0 so the next start publishes TournamentStarted again.
			if (modelAsTower.IsFinishedWithFinalePlayed())
			{
                PlayerAILevelHelper.UpdatePlayerRealLevelAtLose_Divide(localPlayer);
                playerScore.Reset();

				EventBus.Instance.Publish<TournamentChannel.TournamentEnded>(new TournamentChannel.TournamentEnded(false));
				modelAsTower.SetRoundStarted(0);
			}
		}

		public override IEndGameResult GetGameResult()
		{
			return lastGameResult;
		}

		protected void AtNewIdentity(CIL.CilEventChannel.NewIdentity ev)
		{
			// A non-null custom_data field is treated as a new account, which clears the score and
			// restarts the tower; otherwise the state is kept. Both paths send user data to the
			// leaderboard, which must already have been provided.
			var isNewAccount = ev.cilDocument.projectFields["custom_data"] != null;

			if (isNewAccount)
			{
				playerScore.Reset();
				modelAsTower.Restart();
			}
			else
			{ 
				//existing user, keep score and game state
			}

			leaderboard.SendUserDataToServer();
		}
	}
}

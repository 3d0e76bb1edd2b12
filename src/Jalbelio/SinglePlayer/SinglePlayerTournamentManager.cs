/*
 * Runs a one-round single-player tournament through the event bus. The constructor subscribes to
 * the game start, game finish and new-game events, then publishes itself as the tournament manager
 * provider. StartTournament reuses the current model when the last new-game press was a redeal;
 * otherwise it builds a fresh model with a new shuffle. Either way it then announces the
 * tournament and its only round. When a single-player result arrives, it is stored for
 * GetGameResult, and the round end and tournament end are published.
 */
using Jalbelio.Base;
using Jalbelio.Events;

namespace Jalbelio.SinglePlayer
{
	public class SinglePlayerTournamentManager : AlraVex.BaseTournamentManager
	{
		bool replayShuffle;
		EndGameResultSinglePlayer lastGameResult;

		public SinglePlayerTournamentManager() : base() {

			AddGameListeners();
			EventBus.Instance.Publish<StickyChannel.ProviderRequestAsync<AlraVex.BaseTournamentManager>>(new StickyChannel.ProviderRequestAsync<AlraVex.BaseTournamentManager>(this));
		}

		public void StartTournament(ShuffleManager shuffleManager)
		{
			// A redeal keeps the previous model and therefore its shuffle; the flag is cleared so
			// that only the next start reuses it.
			if (replayShuffle)
			{
				replayShuffle = false;
			}
			else 
			{ 
				tournamentModel = new SinglePlayerTournamentModel();
				((SinglePlayerTournamentModel)tournamentModel).Init(shuffleManager);
			}

			EventBus.Instance.Publish<TournamentChannel.TournamentStarted>(new TournamentChannel.TournamentStarted(TournamentType.SinglePlayer));
			EventBus.Instance.Publish<NavigationChannelTournament.TournamentRoundStart>(new NavigationChannelTournament.TournamentRoundStart());
		}

		void AddGameListeners()
		{
			EventBus.Instance.AddListener<GameChannel.StartGame>(this, AtGameStarted);
			EventBus.Instance.AddListener<GameChannel.TheGameHasFinished>(this, AtGameFinished);
			EventBus.Instance.AddListener<GameChannel.NewGameSinglePlayerPressed>(this, AtNewGameSinglePlayerPressed);
		}

		void RemoveGameListeners()
		{
			EventBus.Instance.RemoveAllListeners(this);
		}

		private void AtGameStarted(GameChannel.StartGame e)
		{
			// Cleared at each game start, so GetGameResult returns null until the current game
			// finishes.
			lastGameResult = null;
		}

		private void AtGameFinished(GameChannel.TheGameHasFinished e)
		{
			lastGameResult = e.gameResult as EndGameResultSinglePlayer;

			if (lastGameResult == null)
			{ 
				UnityEngine.Debug.LogError("SP Tournament manager received other GameResult, maybe is from another game?");
				return;
			}

			EventBus.Instance.Publish<NavigationChannelTournament.TournamentRoundEnd>(new NavigationChannelTournament.TournamentRoundEnd(e.gameResult, 1, tournamentModel));
			EventBus.Instance.Publish<TournamentChannel.TournamentEnded>(new TournamentChannel.TournamentEnded(e.gameResult.IsAnyWin()));
		}

		private void AtNewGameSinglePlayerPressed(GameChannel.NewGameSinglePlayerPressed e)
		{
			replayShuffle = e.isRedeal;
		}

		public override IEndGameResult GetGameResult()
		{
			return lastGameResult;
		}
	}
}

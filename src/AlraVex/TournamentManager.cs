using System.Collections.Generic;
using Jalbelio.Events;
using UnityEngine;

namespace AlraVex
{
	/// <summary>
	/// The classic tournament's manager: knockout tournaments against opponents from the opponents
	/// table, the practice match of a new player, and the cooldown that follows a lost tournament.
	/// The local player is the user's player.
	/// </summary>
	public class TournamentManager : VersusTournamentManager
	{
		/// <summary>
		/// Fifteen minutes, the same span ApplicationManager backdates the start by to clear it.
		/// </summary>
		public const int COOLDOWN_SECONDS = 900;
		public const string cooldownStartKey = "ppKeyTournamentCooldownStart";

		protected Player localPlayer;
		protected ShuffleManager shuffleManager;
		protected OpponentsTable opponentsTable;
		private IEndGameResult lastGameResult;

		public TournamentManager() : base()
		{
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, (e) => {
				localPlayer = e.instance.userPlayer;
			});
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<ShuffleManager>>(this, (e) => {
				shuffleManager = e.instance;
			});
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<OpponentsTable>>(this, (e) => {
				opponentsTable = e.instance;
			});
			EventBus.Instance.AddListener<GameChannel.StartGame>(this, AtGameStarted);
			EventBus.Instance.AddListener<GameChannel.TheGameHasFinished>(this, AtGameFinished);
			EventBus.Instance.AddListener<TournamentChannel.SetCooldownStartTime>(this, AtSetCooldownStartTime);
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<BaseTournamentManager>(this));
		}

		public Player GetLocalPlayer()
		{
			return localPlayer;
		}

		/// <summary>
		/// Starts a new tournament when none is running (or the practice match was the last one
		/// played), then deals and announces its current round.
		/// </summary>
		public void StartTournamentOrNextRound()
		{
			TournamentModel model = versusTournament;
			if (model == null || model.IsFinishedWithFinalePlayed())
			{
				model = new TournamentModel(localPlayer, opponentsTable.GetRandomOpponents(TournamentModel.NUMBER_OF_PLAYERS - 1));
				tournamentModel = model;
				Log("Tournament Started");
				EventBus.Instance.Publish(new TournamentChannel.TournamentStarted(TournamentType.Normal));
			}
			model.Init(shuffleManager);
			Log("Round " + model.GetRoundNumber() + " against " + model.GetLocalMatch().players[1].name + " shuffleID : " + model.GetCurrentShuffle().GetValue());
			EventBus.Instance.Publish(new NavigationChannelTournament.TournamentRoundStart());
		}

		/// <summary>
		/// One match against one opponent on an easy deal, for a player's first game.
		/// </summary>
		public void StartPracticeMatch()
		{
			Player opponent = opponentsTable.GetRandomOpponents(1)[0];
			PracticeGameModel practice = new PracticeGameModel(new List<Player> { localPlayer, opponent }, shuffleManager.GetRandomShuffleIdOfTypes(new List<ShuffleModel.ShuffleType> { ShuffleModel.ShuffleType.FourK, ShuffleModel.ShuffleType.EasyNo4K }));
			practice.SetTournamentPlayerMatches(new PlayerMatch(localPlayer, opponent));
			tournamentModel = practice;
			Log("Practice match against " + opponent.name);
		}

		public override IEndGameResult GetGameResult()
		{
			return lastGameResult;
		}

		/// <summary>
		/// The result the running game would end with, for the narrow-loss offer that opens before
		/// the result is final; null again when the game goes on.
		/// </summary>
		public void SetGameResultBeforeEnd(IEndGameResult result)
		{
			lastGameResult = result;
		}

		public int GetCooldownSecondsRemained()
		{
			int cooldownStart = (int)MHPlayerPrefs.GetPref(PrefType.INT, cooldownStartKey, 0);
			return Mathf.Max(0, cooldownStart + COOLDOWN_SECONDS - DateTimeUtil.GetUnixTimestamp());
		}

		public void ResetCooldown()
		{
			MHPlayerPrefs.SetPref(PrefType.INT, cooldownStartKey, 0);
		}

		private void AtSetCooldownStartTime(TournamentChannel.SetCooldownStartTime e)
		{
			MHPlayerPrefs.SetPref(PrefType.INT, cooldownStartKey, e.startTime);
		}

		private void AtGameStarted(GameChannel.StartGame e)
		{
			lastGameResult = null;
		}

		/// <summary>
		/// The practice match only ends its round. A tournament round is decided by the result;
		/// a lost tournament starts the cooldown. A win raises the player's level, a lost
		/// tournament halves it.
		/// </summary>
		private void AtGameFinished(GameChannel.TheGameHasFinished e)
		{
			lastGameResult = e.gameResult;

			PracticeGameModel practice = tournamentModel as PracticeGameModel;
			if (practice != null)
			{
				practice.GetPracticeMatch().SetWinnerByResult(localPlayer, e.gameResult);
				EventBus.Instance.Publish(new NavigationChannelTournament.TournamentRoundEnd(e.gameResult, PracticeGameModel.PRACTICE_ROUND_INDEX, practice));
				return;
			}

			TournamentModel model = versusTournament;
			if (model == null)
			{
				Debug.LogError("Tournament manager received a GameResult with no tournament running");
				return;
			}

			int round = model.GetRoundNumber();
			model.AfterRoundFinish(e.gameResult);
			EventBus.Instance.Publish(new NavigationChannelTournament.TournamentRoundEnd(e.gameResult, round, model));

			if (e.gameResult.IsAnyWin())
			{
				PlayerAILevelHelper.UpdatePlayerRealLevelAtWon(localPlayer);
			}

			if (model.IsFinishedWithFinalePlayed())
			{
				if (!e.gameResult.IsAnyWin())
				{
					PlayerAILevelHelper.UpdatePlayerRealLevelAtLose_Divide(localPlayer);
					EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp()));
				}
				EventBus.Instance.Publish(new TournamentChannel.TournamentEnded(e.gameResult.IsAnyWin()));
			}
		}
	}
}

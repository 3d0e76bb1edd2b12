using System.Collections.Generic;
using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// The classic tournament: a knockout of the user and seven opponents over three rounds. Each
	/// round the user plays a match on a new deal while the other matches are decided by chance;
	/// the winners meet in the next round. A drawn match is played again.
	/// </summary>
	public class TournamentModel : MHModel, ITournament
	{
		public const int NUMBER_OF_PLAYERS = 8;

		protected Player localPlayer;
		protected List<Player> players;
		protected List<PlayerMatch> matches;
		protected int round;
		protected ShuffleModel shuffleModel;

		public TournamentModel(Player localPlayer, List<Player> opponents)
		{
			this.localPlayer = localPlayer;
			players = new List<Player> { localPlayer };
			players.AddRange(opponents);
			matches = PairUp(players);
		}

		/// <summary>
		/// Deals the current round's game.
		/// </summary>
		public void Init(ShuffleManager shuffleManager)
		{
			shuffleModel = shuffleManager.GetRandomShuffleModel();
		}

		public TournamentType GetTournamentType()
		{
			return TournamentType.Normal;
		}

		public int GetNumberOfPlayers()
		{
			return players.Count;
		}

		/// <summary>
		/// 0 for the first round.
		/// </summary>
		public int GetRoundNumber()
		{
			return round;
		}

		public int GetNumberOfRounds()
		{
			int rounds = 0;
			for (int left = players.Count; left > 1; left /= 2)
			{
				rounds++;
			}
			return rounds;
		}

		public ShuffleModel GetCurrentShuffle()
		{
			return shuffleModel;
		}

		/// <summary>
		/// The user's match in the current round.
		/// </summary>
		public PlayerMatch GetLocalMatch()
		{
			return matches.Find(match => match.players.Contains(localPlayer));
		}

		/// <summary>
		/// Over once the user has lost a match or won the final.
		/// </summary>
		public bool IsFinishedWithFinalePlayed()
		{
			PlayerMatch localMatch = GetLocalMatch();
			return localMatch.HasWinner() && (localMatch.winner != localPlayer || round == GetNumberOfRounds() - 1);
		}

		/// <summary>
		/// The winner of the final, null until it is played.
		/// </summary>
		public Player GetTournamentWinner()
		{
			return round == GetNumberOfRounds() - 1 ? matches[0].winner : null;
		}

		/// <summary>
		/// Decides the round by the user's result; after a draw the round stays as it is.
		/// </summary>
		public void AfterRoundFinish(IEndGameResult result)
		{
			GetLocalMatch().SetWinnerByResult(localPlayer, result);
			if (!GetLocalMatch().HasWinner())
			{
				return;
			}

			foreach (PlayerMatch match in matches)
			{
				if (!match.HasWinner())
				{
					match.winner = match.players[UnityEngine.Random.Range(0, 2)];
				}
			}

			if (!IsFinishedWithFinalePlayed())
			{
				round++;
				matches = PairUp(matches.ConvertAll(match => match.winner));
			}
		}

		private static List<PlayerMatch> PairUp(List<Player> players)
		{
			List<PlayerMatch> pairs = new List<PlayerMatch>();
			for (int i = 0; i + 1 < players.Count; i += 2)
			{
				pairs.Add(new PlayerMatch(players[i], players[i + 1]));
			}
			return pairs;
		}
	}
}

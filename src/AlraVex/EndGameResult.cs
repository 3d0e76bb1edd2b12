using System.Collections.Generic;

namespace AlraVex
{
	/// <summary>
	/// A finished game's result for one player, by score against the best of the others: more
	/// points wins, fewer loses, the same draws. "4K" marks a game whose winner put all four kings
	/// on the foundations. A player alone wins only by clearing the board (52 points).
	/// </summary>
	public class EndGameResult : IEndGameResult
	{
		private const int CLEARED_BOARD_SCORE = 52;

		protected ResultType result;
		protected int lossPointDifference;

		public EndGameResult(Player player, List<Player> players, bool forfeit = false)
		{
			Player best = null;
			foreach (Player p in players)
			{
				if (p != player && (best == null || p.gameData.score > best.gameData.score))
				{
					best = p;
				}
			}
			int score = player.gameData.score;
			int bestScore = best == null ? CLEARED_BOARD_SCORE : best.gameData.score;

			if (forfeit)
			{
				result = ResultType.Forfeit;
			}
			else if (best != null && score == bestScore)
			{
				result = ResultType.Draw;
			}
			else if (score >= bestScore)
			{
				result = HasAllKings(player) ? ResultType.Won4K : ResultType.Won;
			}
			else
			{
				result = best != null && HasAllKings(best) ? ResultType.Lost4K : ResultType.Lost;
				lossPointDifference = bestScore - score;
			}
		}

		private static bool HasAllKings(Player player)
		{
			if (player.gameData.board == null)
			{
				return false;
			}
			foreach (FoundationPileModel foundation in player.gameData.board.pileFoundations.Values)
			{
				if (foundation.GetLastCard() == null || foundation.GetLastCard().Value != CardValue.KING)
				{
					return false;
				}
			}
			return true;
		}

		public ResultType GetResult()
		{
			return result;
		}

		/// <summary>
		/// Points short of the winner after a loss, 0 otherwise.
		/// </summary>
		public int GetLossPointDifference()
		{
			return lossPointDifference;
		}

		public bool IsAnyWin()
		{
			return result == ResultType.Won || result == ResultType.Won4K;
		}

		/// <summary>
		/// A forfeit counts as a loss.
		/// </summary>
		public bool IsAnyLose()
		{
			return result == ResultType.Lost || result == ResultType.Lost4K || result == ResultType.Forfeit;
		}
	}
}

using System.Collections.Generic;

namespace AlraVex
{
	/// <summary>
	/// Two players meeting in one round of a tournament; the winner stays null until the match is
	/// decided.
	/// </summary>
	public class PlayerMatch
	{
		public List<Player> players { get; private set; }
		public Player winner;

		public PlayerMatch(Player first, Player second)
		{
			players = new List<Player> { first, second };
		}

		/// <summary>
		/// The player's game result decides the match: a win for the player, a loss (a forfeit
		/// too) for the other one. A draw leaves it undecided.
		/// </summary>
		public void SetWinnerByResult(Player player, IEndGameResult result)
		{
			if (result.IsAnyWin())
			{
				winner = player;
			}
			else if (result.IsAnyLose())
			{
				winner = players[0] == player ? players[1] : players[0];
			}
		}

		public bool HasWinner()
		{
			return winner != null;
		}
	}
}

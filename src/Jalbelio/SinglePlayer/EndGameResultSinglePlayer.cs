using System.Collections.Generic;
using AlraVex;

namespace Jalbelio.SinglePlayer
{
	/// <summary>
	/// The result of a game played alone: won only by clearing the board.
	/// </summary>
	public class EndGameResultSinglePlayer : EndGameResult
	{
		public EndGameResultSinglePlayer(Player player, bool forfeit = false) : base(player, new List<Player> { player }, forfeit)
		{
		}
	}
}

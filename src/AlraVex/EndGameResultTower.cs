using System.Collections.Generic;

namespace AlraVex
{
	/// <summary>
	/// The result of a tower round, played alone: won only by clearing the board. level is the
	/// round it was played in.
	/// </summary>
	public class EndGameResultTower : EndGameResult
	{
		public int level;

		public EndGameResultTower(Player player, int level, bool forfeit = false) : base(player, new List<Player> { player }, forfeit)
		{
			this.level = level;
		}
	}
}

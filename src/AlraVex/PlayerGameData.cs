namespace AlraVex
{
	/// <summary>
	/// A player's part of the current game: the board, the score, and whether the player gave up
	/// as stuck.
	/// </summary>
	public class PlayerGameData
	{
		public SolitaireBoardModel board;
		public int score { get; private set; }
		public bool isStuck { get; private set; }

		public void SetPlayerScore(int score)
		{
			this.score = score;
		}

		public void SetStuck(bool isStuck)
		{
			this.isStuck = isStuck;
		}
	}
}

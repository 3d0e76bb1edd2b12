namespace AlraVex
{
	/// <summary>
	/// A running tournament of any mode: its players and rounds and the shuffle of the current
	/// round's game.
	/// </summary>
	public interface ITournament
	{
		TournamentType GetTournamentType();
		int GetNumberOfPlayers();
		int GetRoundNumber();
		int GetNumberOfRounds();
		bool IsFinishedWithFinalePlayed();
		ShuffleModel GetCurrentShuffle();
	}
}

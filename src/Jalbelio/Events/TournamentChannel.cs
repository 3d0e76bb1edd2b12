namespace Jalbelio.Events
{
	/// <summary>
	/// A tournament's course on the global bus.
	/// </summary>
	public class TournamentChannel : GameEvent
	{
		public class TournamentEnded : TournamentChannel
		{
			public bool userWon;

			public TournamentEnded(bool userWon)
			{
				this.userWon = userWon;
			}
		}
	}
}

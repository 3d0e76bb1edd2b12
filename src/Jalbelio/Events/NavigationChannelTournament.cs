namespace Jalbelio.Events
{
	/// <summary>
	/// The rounds of a tournament on the global bus.
	/// </summary>
	public class NavigationChannelTournament : GameEvent
	{
		public class TournamentRoundEnd : NavigationChannelTournament
		{
			public IEndGameResult gameResult;
			public int level;

			public TournamentRoundEnd(IEndGameResult gameResult, int level)
			{
				this.gameResult = gameResult;
				this.level = level;
			}
		}
	}
}

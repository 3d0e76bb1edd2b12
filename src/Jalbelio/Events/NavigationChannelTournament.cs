namespace Jalbelio.Events
{
	/// <summary>
	/// The rounds of a tournament on the global bus.
	/// </summary>
	public class NavigationChannelTournament : GameEvent
	{
		public class TournamentRoundStart : NavigationChannelTournament {}

		/// <summary>
		/// level is the round just played; tournament is the tournament it belongs to.
		/// </summary>
		public class TournamentRoundEnd : NavigationChannelTournament
		{
			public IEndGameResult gameResult;
			public int level;
			public AlraVex.ITournament tournament;

			public TournamentRoundEnd(IEndGameResult gameResult, int level, AlraVex.ITournament tournament = null)
			{
				this.gameResult = gameResult;
				this.level = level;
				this.tournament = tournament;
			}
		}
	}
}

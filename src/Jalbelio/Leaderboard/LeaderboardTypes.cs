namespace Jalbelio.Leaderboard
{
	public class LeaderboardTypes
	{
		/// <summary>
		/// Sent to the server lower-cased as the leaderboard's type.
		/// </summary>
		public enum Types
		{
			GLOBAL_WEEKLY,
			TOWER_DAILY
		}
	}
}

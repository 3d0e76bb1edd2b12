using Jalbelio.Leaderboard;

namespace Jalbelio.Events
{
	public class LeaderboardChannel : GameEvent
	{
		/// <summary>
		/// New ranks of that leaderboard have arrived from the server.
		/// </summary>
		public class RankUpdate : LeaderboardChannel
		{
			public LeaderboardTypes.Types type;
			public LeaderboardRanksServerData ranks;

			public RankUpdate(LeaderboardTypes.Types type, LeaderboardRanksServerData ranks)
			{
				this.type = type;
				this.ranks = ranks;
			}
		}
	}
}

/*
 * Extends the base rank data with tower-specific fields read from the same server response in the
 * constructor: the top rank, the first-place player, and a four-row list for the animated modal.
 */
using System.Collections.Generic;
using SimpleJSON;
using Jalbelio.Analytics;

namespace Jalbelio.Leaderboard {
	public class TowerLeaderboardRanksServerData : LeaderboardRanksServerData {

        public List<LeaderboardRanksRow> modalRanks4 {get; private set;}
		public LeaderboardRanksRow leaderboardFirstPlace;
		public int topRank;

		public TowerLeaderboardRanksServerData(LeaderboardTypes.Types type, JSONNode serverResponse) : base(type, serverResponse, false) {
			topRank = ProcessTopRank(serverResponse);
			leaderboardFirstPlace = ProcessLeaderboardFirstPlace(serverResponse);
			modalRanks4 = ProcessRanksForAnimations(4, serverRanks, false, false);
		}

		/// <summary>
		/// Returns null when data.top_player is missing or has 0 points, so a leader with no points
		/// is never built into a row.
		/// </summary>
		private LeaderboardRanksRow ProcessLeaderboardFirstPlace(JSONNode serverResponse) {

			JSONClass jsonTopPlayer = serverResponse["data"]["top_player"].AsObject;

			if(jsonTopPlayer != null) {

                if(jsonTopPlayer["points"].AsInt == 0) {
                    return null;
                }

				return new LeaderboardRanksRow(
					jsonTopPlayer["fbid"],
					jsonTopPlayer["rank"].AsInt,
					jsonTopPlayer["oldRank"].AsInt,
					jsonTopPlayer["points"].AsInt,
					jsonTopPlayer["oldPoints"].AsInt,
					jsonTopPlayer["country"].AsInt,
					jsonTopPlayer["name"],
					jsonTopPlayer["isMe"].AsBool,
					-1
				);
			}
			else {
				return null;
			}

		}

		/// <summary>
		/// Falls back to 0 when reading data.top_rank throws, after logging a warning.
		/// </summary>
		private int ProcessTopRank(JSONNode serverResponse) {
			try {

				return serverResponse["data"]["top_rank"].AsInt;

			}
			catch (System.Exception ex) {
				Logger.Warn("No top rank player! " + ex.Message);
			}
			return 0;
		}

        /// <summary>
        /// True when the user's rank is 3 or lower. For example, rank 3 gives true and rank 4 gives
        /// false.
        /// </summary>
        public bool UserIsInTopFour() {
            LeaderboardRanksRow userRank = GetUserRow(serverRanks);

			if(userRank.rank <=3) {
				return true;
			}
			else {
				return false;
			}
        }
	}
}

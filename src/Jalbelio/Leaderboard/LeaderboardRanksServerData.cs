using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace Jalbelio.Leaderboard
{
	/// <summary>
	/// One Ranks answer of the server: the rows it sent (best rank first), the modal's three rows
	/// around the user with their rank-up animation, the current version and the last version's
	/// result.
	/// </summary>
	public class LeaderboardRanksServerData
	{
		public LeaderboardTypes.Types type { get; private set; }
		public List<LeaderboardRanksRow> serverRanks { get; private set; }
		public List<LeaderboardRanksRow> modalRanks3 { get; private set; }

		protected JSONNode data;
		protected bool resetable;
		protected float receivedAt;

		public LeaderboardRanksServerData(LeaderboardTypes.Types type, JSONNode serverResponse, bool resetable) {
			this.type = type;
			this.resetable = resetable;
			receivedAt = Time.realtimeSinceStartup;
			data = serverResponse["data"];
			serverRanks = new List<LeaderboardRanksRow>();
			foreach (JSONNode player in data["players"].Childs) {
				serverRanks.Add(new LeaderboardRanksRow(
					player["fbid"],
					player["rank"].AsInt,
					player["oldRank"].AsInt,
					player["points"].AsInt,
					player["oldPoints"].AsInt,
					player["country"].AsInt,
					player["name"],
					player["isMe"].AsBool,
					serverRanks.Count));
			}
			modalRanks3 = ProcessRanksForAnimations(3, serverRanks, true, true);
		}

		/// <summary>
		/// Copies of up to rowsCount rows in slots 0, 1, ...: the first rows, or the rows around the
		/// user when centerOnUser. With animateRankUp and a user who went up, only the user is taken
		/// to have moved: the user starts at the old place (the last slot when that lies below) and
		/// the rows passed start one slot higher with one rank less.
		/// </summary>
		public List<LeaderboardRanksRow> ProcessRanksForAnimations(int rowsCount, List<LeaderboardRanksRow> ranks, bool centerOnUser, bool animateRankUp) {
			int first = 0;
			int userIndex = ranks.FindIndex(row => row.isUser);
			if (centerOnUser && userIndex >= 0) {
				first = Mathf.Max(0, Mathf.Min(userIndex - rowsCount / 2, ranks.Count - rowsCount));
			}
			var rows = new List<LeaderboardRanksRow>();
			for (int i = first; i < ranks.Count && rows.Count < rowsCount; i++) {
				var row = (LeaderboardRanksRow)ranks[i].Clone();
				row.orderInModalBeforeAnim = row.orderInModalAfterAnim = rows.Count;
				rows.Add(row);
			}

			LeaderboardRanksRow user = GetUserRow(rows);
			if (!animateRankUp || user == null || !user.IncreasedInRank()) {
				return rows;
			}
			user.orderInModalBeforeAnim = Mathf.Min(rows.Count - 1, user.orderInModalAfterAnim + user.oldRank - user.rank);
			foreach (var row in rows) {
				if (row.orderInModalAfterAnim > user.orderInModalAfterAnim && row.orderInModalAfterAnim <= user.orderInModalBeforeAnim) {
					row.orderInModalBeforeAnim = row.orderInModalAfterAnim - 1;
					row.visibleRankBeforeAnim = row.rank - 1;
				}
			}
			return rows;
		}

		public LeaderboardRanksRow GetUserRow(List<LeaderboardRanksRow> rows) {
			return rows.Find(row => row.isUser);
		}

		public bool UserIsInLeaderboard() {
			return GetUserRow(serverRanks) != null;
		}

		public bool UserIsInLeaderboardAndHasRankUpAnimation() {
			return UserIsInLeaderboard() && GetUserRow(serverRanks).IncreasedInRank();
		}

		/// <summary>
		/// Null when the user has no points in the current version.
		/// </summary>
		public int? GetCurrentVersionPoints() {
			LeaderboardRanksRow user = GetUserRow(serverRanks);
			if (user == null) {
				return null;
			}
			return user.points;
		}

		public int GetCurrentVersion() {
			return data["version"].AsInt;
		}

		public bool IsResetable() {
			return resetable;
		}

		/// <summary>
		/// Counted down from when the answer arrived.
		/// </summary>
		public int GetSecondsUntilReset() {
			return Mathf.Max(0, data["seconds_until_reset"].AsInt - (int)(Time.realtimeSinceStartup - receivedAt));
		}

		/// <summary>
		/// The server sends the last version's result only when the user had points in it.
		/// </summary>
		public bool HasLastVersionData() {
			return data["last_version"] != null;
		}

		public int GetLastVersionVersion() {
			return data["last_version"]["version"].AsInt;
		}

		public int GetLastVersionRank() {
			return data["last_version"]["rank"].AsInt;
		}

		public int GetLastVersionPoints() {
			return data["last_version"]["points"].AsInt;
		}

		public int GetLastVersionReward() {
			return data["last_version"]["reward"].AsInt;
		}
	}
}

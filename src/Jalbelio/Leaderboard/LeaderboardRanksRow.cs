using Jalbelio.Base;
using System;

namespace Jalbelio.Leaderboard
{
  // This should contain the data required for displaying a player's rank in a leaderboard
	public class LeaderboardRanksRow : MHModel, ICloneable {
    public int rank { get; private set; }
    /// <summary>
    /// oldRank is writable, but the before-animation values are derived from it only in the
    /// constructor.
    /// </summary>
    public int oldRank;
	public int orderInServerData { get; private set; }
	public int points { get; private set; }
	public int oldPoints { get; private set; }
    public int countryId { get; private set; }
    public string fbid { get; private set; }
    public string name { get; private set; }
    public bool isUser { get; private set; }

    private AlraVex.Player dummyPlayer = null;

    // To do the replay animation
    public int orderInModalBeforeAnim;
    public int orderInModalAfterAnim;
		public int visibleRankBeforeAnim;
		public int visibleRankAfterAnim;
		public int visiblePointsBeforeAnim;
		public int visiblePointsAfterAnim;

		public LeaderboardRanksRow(
		                           string fbid,
                               int rank,
                               int oldRank,
		                           int points,
															 int oldPoints,
		                           int countryId,
                               string name,
                               bool isUser,
                               int orderInServerData) {
			this.fbid = fbid;
			this.name = name;
			this.isUser = isUser;
			this.countryId = countryId;

			this.oldRank = oldRank;

			this.rank = visibleRankBeforeAnim = visibleRankAfterAnim = rank;
			this.orderInServerData = orderInModalBeforeAnim = orderInModalAfterAnim = orderInServerData;
			this.points = visiblePointsBeforeAnim = visiblePointsAfterAnim = points;
			// Only the user's row keeps the server's old points; other rows copy their current
			// points, so they show no change.
			if(isUser) {
				this.oldPoints = oldPoints;
			} else {
				this.oldPoints = points;
			}

			// Using visible vars to set current screen state before an animation
			if(HasOldRank()) {
				visibleRankBeforeAnim = this.oldRank;
				visiblePointsBeforeAnim = this.oldPoints;
			}
		}

		public bool HasOldRank() {
			return oldRank > 0;
		}

		public bool IncreasedInRank() {
			// Lower numbers are better ranks, so going from 2 to 1 counts as an increase; this is
			// false when there is no old rank.
			return HasOldRank() && (oldRank > rank);
		}

		/// <summary>
		/// Returns an unreal Player object that's been loaded with all the neccessary details for the player image template
		/// </summary>
		/// <returns> A player dummy </returns>
		public AlraVex.Player GetDummyPlayer() {
			// Built once and reused, so changes made to this row later do not reach the cached
			// player.
			if(dummyPlayer == null) {
				dummyPlayer = new AlraVex.Player(name + "_ldb");
				dummyPlayer.SetCountry(countryId);
				dummyPlayer.SetFacebookId(fbid);
				dummyPlayer.isLdbPlayer = true;
				dummyPlayer.SetPhotoPath(FacebookManager.BuildAvatarFacebookUrl(fbid));
			}
			return dummyPlayer;
		}

		public override string ToString () {
			return string.Format ("[LeaderboardRanksRow: rank={0}, oldRank={1}, orderInServerData={2}, points={3}, countryId={4}, fbid={5}, name={6}, isUser={7}]", rank, oldRank, orderInServerData, points, countryId, fbid, name, isUser);
		}

		public object Clone() {
			// For rows that are not the user, oldPoints already equals points, so the copy matches
			// the original.
			return new LeaderboardRanksRow(fbid, rank, oldRank, points, oldPoints, countryId, name, isUser, orderInServerData);
		}
	}
}

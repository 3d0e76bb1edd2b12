/*
 * Keeps per-device leaderboard state and talks to the leaderboard web API. Points earned but not
 * yet sent are kept in player prefs under a key built from the session ID, the leaderboard type
 * and the current version, so a version change starts a fresh counter. Subclasses supply
 * SendUserDataToServer and FetchRankDataFromServer and fill currentRank from server replies.
 * Version lookups use the cached rank data and fall back to stored prefs when nothing is cached.
 * Rewards for a finished version are saved by AfterRanksUpdate and later read or zeroed through
 * GetLastVersion.
 */
using Jalbelio;
using Jalbelio.Base;
using Jalbelio.Leaderboard;
using System;
using System.Collections.Generic;
using Jalbelio.Leaderboard.Testing;

using UnityEngine;

namespace Jalbelio.Leaderboard
{
	public class LeaderboardBase : MHModel
	{
		/// <summary>
		/// Latest rank data per leaderboard type. A type with no entry has no cached reply, which
		/// makes the version getters fall back to prefs.
		/// </summary>
		protected Dictionary<LeaderboardTypes.Types, LeaderboardRanksServerData> currentRank = new Dictionary<LeaderboardTypes.Types, LeaderboardRanksServerData>(); 
		public bool rankRequestInprogress {get; protected set;}
		public bool connectionEstablied{ get; protected set;}
		protected string ldbIdentifier;

		private bool overrideServerData = false;

		public LeaderboardRanksServerData GetLatestRank(LeaderboardTypes.Types type) {
			if( currentRank.ContainsKey( type ) ) {
				return currentRank[type];
			}
			return null;
		}

		public bool HasRanksFor(LeaderboardTypes.Types type) {
			// When no connection is flagged it asks for user data to be sent again, but the answer
			// is the same cache check in both branches.
			if (!connectionEstablied){
				Debug.LogWarning("Ignored HasRanksFor (connectionEstablied is false) - retry userData");
				SendUserDataToServer();
				return currentRank.ContainsKey(type);
			}
			return currentRank.ContainsKey(type);

		}

		public virtual void SendUserDataToServer() {
			throw new UnityException("Not implemented");
		}

		protected virtual int GetLeaderboardApiVersion() {
			return 1;
		}

		public virtual void FetchRankDataFromServer(LeaderboardTypes.Types type) {
			throw new UnityException("Not implemented");
		}

		public void AddOrDeductPointsToIncrement(LeaderboardTypes.Types type, int points) {
			// The stored value is read through GetPointsToIncrement, so a negative stored count
			// counts as zero first: stored -3 plus 2 saves 2, while stored 4 minus 6 saves -2,
			// which later reads back as 0.
			int currentPoints = GetPointsToIncrement(type);
			int newPoints = currentPoints + points;
			string pointsKey = "ldb_wins_" + MHSessionID.Get() + "_" + type.ToString() + "_" + GetCurrentVersion(type);
			MHPlayerPrefs.SetPref(PrefType.INT, pointsKey, newPoints);
		}

		/// <summary>
		/// Uses the same key shape as AddOrDeductPointsToIncrement and SetPointsAbsolute; the three
		/// must stay in step or they read and write different counters.
		/// </summary>
		protected int GetPointsToIncrement(LeaderboardTypes.Types type) {
			string pointsKey = "ldb_wins_" + MHSessionID.Get() + "_" + type.ToString() + "_" + GetCurrentVersion(type);
			int points = (int)MHPlayerPrefs.GetPref(PrefType.INT, pointsKey, 0);
			return Mathf.Max(0, points);
		}

		/// <summary>
		/// Writes the value as given, without the clamp applied on the read path.
		/// </summary>
		public void SetPointsAbsolute(LeaderboardTypes.Types type, int points) {
			string pointsKey = "ldb_wins_" + MHSessionID.Get() + "_" + type.ToString() + "_" + GetCurrentVersion(type);
			MHPlayerPrefs.SetPref(PrefType.INT, pointsKey, points);
		}

		/// <summary>
		/// Requests ranks for each enum value whose pending count is not zero; because the getter
		/// clamps, only positive counts trigger a fetch.
		/// </summary>
		protected void FetchRanksIfDirty() {
			foreach (LeaderboardTypes.Types type in Enum.GetValues(typeof(LeaderboardTypes.Types))) {
				if(GetPointsToIncrement(type) != 0) {
					FetchRankDataFromServer(type);
				}
			}
		}

		/// <summary>
		/// Without cached ranks it reads the stored last version from prefs; a non-resetable board,
		/// or one without last-version data, yields 0.
		/// </summary>
		protected int GetLastVersion(LeaderboardTypes.Types type) {
			LeaderboardRanksServerData ranks = GetLatestRank(type);
			if(ranks == null) {
				return (int)MHPlayerPrefs.GetPref(PrefType.INT, "ldb_last_week_version_" + type.ToString(), 0);
			}
			if(!ranks.IsResetable()) {
				Debug.LogWarning("Called GetLastVersion for a non-resetable leaderboard");
				return 0;
			}
			if(!ranks.HasLastVersionData()) {
				return 0;
			}
			return ranks.GetLastVersionVersion();
		}

		protected int GetCurrentVersion(LeaderboardTypes.Types type) {
			LeaderboardRanksServerData ranks = GetLatestRank(type);
			if(ranks == null) {
				return (int)MHPlayerPrefs.GetPref(PrefType.INT, "ldb_last_known_version_" + type.ToString(), 0);
			}
			// Non-resetable boards always report version 0, so their points key ends in "_0".
			if(!ranks.IsResetable()) {
				return 0;
			}
			return ranks.GetCurrentVersion();
		}

		/// <summary>
		/// Only positive rewards are written; a zero or negative reward leaves any earlier value
		/// under the key unchanged. The enum goes into the key by name.
		/// </summary>
		protected void AfterRanksUpdate(LeaderboardTypes.Types type, int last_version, int last_reward = 0) {
			string key = "ldb_reward_q_" + type + "_" + last_version;
			if(last_reward > 0) {
				MHPlayerPrefs.SetPref(PrefType.INT, key, last_reward);
				Log("LDB", "SAVE reward to device " + last_reward);
			}
		}

		/// <summary>
		/// Looks up the key with the version from GetLastVersion, which must equal the last_version
		/// given to AfterRanksUpdate for the saved reward to be found; returns 0 when nothing is
		/// stored.
		/// </summary>
		public int GetLastVersionRewardQuantity(LeaderboardTypes.Types type) {
			int last_version = GetLastVersion(type);
			string key = "ldb_reward_q_" + type + "_" + last_version;
			return (int)MHPlayerPrefs.GetPref(PrefType.INT, key, 0);
		}

		public void ClearLastVersionReward(LeaderboardTypes.Types type) {
			int last_version = GetLastVersion(type);
			string key = "ldb_reward_q_" + type + "_" + last_version;
			// Writes 0 only when the key exists, so no new pref is created for a version that
			// never had a reward.
			if( MHPlayerPrefs.HasKey( key ) ) {
				MHPlayerPrefs.SetPref(PrefType.INT, key, 0);
			}
		}

		/// <summary>
		/// Example: version 1 with "Ranks" gives the configured base followed by
		/// "/leaderboard/v1/Ranks".
		/// </summary>
		protected string GetLeaderboardApiUrl(int version, string requestName) {
			return ConfigManager.ConfigUrls.Mhapi_base + "/leaderboard/" + "v" + version + "/" + requestName;
		}

		/// <summary>
		/// Adds ldb_id and game to the caller's dictionary, so it must not already hold those keys,
		/// since Dictionary.Add would throw; any exception in here is logged and not passed on.
		/// </summary>
		protected void UpdateUserData(Dictionary<string, string> paramList, WebRequest.WebRequestCallback callback) {
			try {
				WebRequest webrequest = new WebRequest();
				paramList.Add("ldb_id", ldbIdentifier.ToString());
        // Debug builds report the game as "editor", so their requests are marked apart from
        // release builds.
        if (Debug.isDebugBuild) {
				  paramList.Add("game", "editor");
				} else {
				  paramList.Add("game", ConfigManager.ConfigMain.Leaderboard_game);
				}
				webrequest.Execute(GetLeaderboardApiUrl(GetLeaderboardApiVersion(), "UserData"), paramList, callback, true);
			} catch(Exception e) {
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// Builds its own parameters and only logs the outcome; unlike UpdateUserData it has no try
		/// block, so exceptions reach the caller.
		/// </summary>
		public void DeleteUserData() {
			WebRequest webrequest = new WebRequest();
			Dictionary<string, string> paramList = new Dictionary<string, string>();

			paramList.Add("ldb_id", ldbIdentifier.ToString());
			if (Debug.isDebugBuild) {
				paramList.Add ("game", "editor");
			} else {
				paramList.Add("game", ConfigManager.ConfigMain.Leaderboard_game);
			}
			webrequest.Execute(GetLeaderboardApiUrl(GetLeaderboardApiVersion(), "DeleteUser"), paramList, new WebRequest.WebRequestCallback(delegate(WebRequest.Result result) {
				Logger.Warn("LeaderboardManagerUpdate with success");
			}, delegate(WebRequest.Result result) {
				Logger.Warn("LeaderboardManagerUpdate failed" + result.response + result.statusCode);
			}), true);
		}

		protected void GetRanks(LeaderboardTypes.Types type, WebRequest.WebRequestCallback callback, int pointsToIncrement = 0) {
			Dictionary<string, string> paramList = new Dictionary<string, string>();

			paramList.Add("ldb_id", ldbIdentifier.ToString());
			if (Debug.isDebugBuild) {
				paramList.Add ("game", "editor");
			} else {
				paramList.Add("game", ConfigManager.ConfigMain.Leaderboard_game);
			}
			paramList.Add("type", type.ToString().ToLower());
			// Points go as text, and the default of 0 asks for ranks without adding anything.
			paramList.Add("points", pointsToIncrement.ToString());

			// Release builds always clear the override, so the canned reply can only be used in
			// debug builds.
			if (!Debug.isDebugBuild) {
				overrideServerData = false;
			}

			if(!overrideServerData) {
				WebRequest webrequest = new WebRequest();
				webrequest.Execute(GetLeaderboardApiUrl(GetLeaderboardApiVersion(), "Ranks"), paramList, callback, true);
			} else {
				// Hands the canned two-player reply straight to the success callback,
				// synchronously and without any network request.
				callback.onSuccess(LeaderboardMockupServerData.TwoPlayer_MoveToFirst);
			}
		}
	}
}

/*
 * Keeps the weekly global leaderboard in step with the server. Once the user manager arrives over
 * the sticky channel, it posts the player's name and Facebook id, stores the leaderboard versions
 * from the reply and then asks for ranks. Each rank fetch sends the locally pending point
 * increment and takes it out of local storage first, putting it back if the request fails. The
 * dataRequestInProgress flag and the base's rankRequestInprogress flag keep at most one user-data
 * request and one rank request in flight. Game start, Facebook login and logout, and tournament
 * ends each trigger either a user-data post or a rank fetch.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Jalbelio.Base;
using Jalbelio.Events;
using System;

namespace Jalbelio.Leaderboard
{
	// Inside the namespace, so ConfigMain names ConfigManager.ConfigMain rather than the type.
	using static ConfigManager;

	public class LeaderboardManager : LeaderboardBase
	{
		/// <summary>
		/// Set only by the sticky provider listener in the constructor and null before that; while
		/// null, the Facebook lookup in SendUserDataToServer throws inside its try block, so the
		/// post goes out with no name or fbid.
		/// </summary>
		protected AlraVex.UserManager userManager;
		/// <summary>
		/// True from the moment a user-data request is sent until either of its callbacks runs;
		/// while it is set, further SendUserDataToServer calls return at once.
		/// </summary>
		protected bool dataRequestInProgress;
		/// <summary>
		/// When true, the first successful user-data reply also fetches weekly ranks and then
		/// clears this flag, so later replies rely on FetchRanksIfDirty only.
		/// </summary>
		public bool requestRanksAtInit = true;
        public LeaderboardManager()
        {
            // When the module is missing or disabled, nothing is registered and ldbIdentifier is
            // left unset, so the manager stays inert.
            var leaderboardManagerMHModule = MHModel.GetMHModule<LeaderboardManagerMHModule>();
			if (leaderboardManagerMHModule == null || !leaderboardManagerMHModule.enabled.AsBool)
			{
				return;
			}

            // The user-data post and every other listener wait for the user manager, so no game or
            // Facebook event reaches this manager before userManager is set.
            EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<AlraVex.UserManager>>(this, (ev) => {
				userManager = ev.instance;
				SendUserDataToServer();
				AddListeners();
			});
			
        	ldbIdentifier = MHSessionID.Get();
        }

		private void AddListeners()
		{
            // Offers this instance as the LeaderboardBase provider only after userManager is
            // known.
            EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<LeaderboardBase>(this));
			EventBus.Instance.AddListener<FacebookChannel.LoginUserData> (this, AtLoginUserData);
			EventBus.Instance.AddListener<FacebookChannel.Logout> (this, AtFacebookLogout);
			EventBus.Instance.AddListener<TournamentChannel.TournamentEnded> (this, AtTournamentEnded);
			EventBus.Instance.AddListener<GameChannel.StartGame> (this, AtStartGame);

		}

		protected void AtTournamentEnded(TournamentChannel.TournamentEnded ev)
		{
			// A win adds one point to the pending weekly increment before the fetch, so that fetch
			// carries it; a loss fetches with whatever increment is already pending.
			if (ev.userWon)
			{
				AddOrDeductPointsToIncrement(LeaderboardTypes.Types.GLOBAL_WEEKLY, 1);
				FetchRankDataFromServer(LeaderboardTypes.Types.GLOBAL_WEEKLY);
			}
			else
			{
				FetchRankDataFromServer(LeaderboardTypes.Types.GLOBAL_WEEKLY);
			}
        }

        void AtStartGame(GameChannel.StartGame ev)
        {
            // Before the first successful user-data reply, a game start retries the user-data post
            // instead; that post's success handler then fetches ranks itself.
            if (!connectionEstablied)
            {
                UnityEngine.Debug.LogWarning("Retry leaderboard /userData (connectionEstablied is false)");
                SendUserDataToServer();
                return;
            }
            FetchRanksIfDirty();
        }

        void AtLoginUserData(FacebookChannel.LoginUserData e)
        {
            SendUserDataToServer();
        }

        void AtFacebookLogout(FacebookChannel.Logout e)
        {
            SendUserDataToServer();
        }

		/// <summary>
		/// Posts name and fbid when the player has a Facebook id, otherwise an empty parameter set.
		/// Success marks the connection as established, stores the server's leaderboard versions
		/// and fetches ranks. Failure clears the in-progress flag so that a later event can retry.
		/// </summary>
		public override void SendUserDataToServer()
		{
			if (dataRequestInProgress)
			{
				return;
			}

			dataRequestInProgress = true;
			var paramList = new Dictionary<string, string>();
			try
			{
				if (userManager.userPlayer.HasFacebookId())
				{
					paramList.Add("name", userManager.userPlayer.GetFirstName());
					paramList.Add("fbid", userManager.userPlayer.GetFacebookId());	
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e); 
			}

			UpdateUserData(
				paramList,
				new WebRequest.WebRequestCallback(result =>
					{
						connectionEstablied = true;
						dataRequestInProgress = false;
						UpdateLastKnownVersions(result.GetResponseAsJSON());
						if (requestRanksAtInit)
						{
							FetchRankDataFromServer(LeaderboardTypes.Types.GLOBAL_WEEKLY);
							requestRanksAtInit = false;
						}
						FetchRanksIfDirty();
					},
					result =>
					{
						dataRequestInProgress = false;
						// A status of -1 is ignored, as is any failure in a debug build; every
						// other failure throws.
						if (result.statusCode != -1 && !Debug.isDebugBuild)
						{
							throw new UnityException("LeaderboardManager/UserData failed" + result.response + result.statusCode);
						}
					}
				)
			);
		}

		/// <summary>
		/// Without an established connection, this call re-sends user data and drops the fetch.
		/// While a rank request is running, extra calls are logged and dropped rather than queued.
		/// </summary>
		public override void FetchRankDataFromServer(LeaderboardTypes.Types type)
		{
			if (!connectionEstablied)
			{
				UnityEngine.Debug.LogWarning("Ignored FetchRankDataFromServer (connectionEstablied is false)");
				SendUserDataToServer();
				return;
			}
			if (rankRequestInprogress)
			{
				UnityEngine.Debug.LogWarning("Ignored FetchRankDataFromServer (rankRequestInprogress is true)");
				return;
			}
			rankRequestInprogress = true;
			// The pending increment leaves local storage before the request and goes out with it.
			// For example, with 3 pending, the local store drops to 0 and 3 is sent; the failure
			// handler adds the 3 back, so a failed call does not lose the points.
			var incrementPointsForServer = GetPointsToIncrement(type);
			AddOrDeductPointsToIncrement(type, -incrementPointsForServer);
			// Removing the old entry means currentRank holds no stale rank for this type until the
			// reply arrives.
			currentRank.Remove(type);
			GetRanks(type, 
				new WebRequest.WebRequestCallback(result =>
				{	
				    var ranksResponse = new LeaderboardRanksServerData(type, result.GetResponseAsJSON(), true);
					currentRank[type] = ranksResponse;

					// Last-version data is passed to AfterRanksUpdate and its version is saved per
					// type; the current version is saved on every reply.
					if (ranksResponse.HasLastVersionData())
					{
						AfterRanksUpdate(type, ranksResponse.GetLastVersionVersion(), ranksResponse.GetLastVersionReward());
						MHPlayerPrefs.SetPref(PrefType.INT, "ldb_last_week_version_" + type.ToString(), ranksResponse.GetLastVersionVersion());
					}
					MHPlayerPrefs.SetPref(PrefType.INT, "ldb_last_known_version_" + type.ToString(), ranksResponse.GetCurrentVersion());

					if (enabledLogging)
					{
						foreach (var it in ranksResponse.modalRanks3)
						{
							UnityEngine.Debug.LogFormat("LDB Rank {0}=>{1} Points {2}=>{3} Name {4}",
								it.visibleRankBeforeAnim,
								it.visibleRankAfterAnim,
								it.visiblePointsBeforeAnim,
								it.visiblePointsAfterAnim,
								it.name);
						}
						if (ranksResponse.HasLastVersionData())
						{
							UnityEngine.Debug.LogFormat("LDB Last week #{0} points {1} magic reward: {2} ldb version {3}",
							ranksResponse.GetLastVersionRank(),
							ranksResponse.GetLastVersionPoints(),
							ranksResponse.GetLastVersionReward(),
							ranksResponse.GetLastVersionVersion());
						}
					}
					EventBus.Instance.Publish(new LeaderboardChannel.RankUpdate(type, currentRank[type]));
					rankRequestInprogress = false;
				},
				result =>
				{
					rankRequestInprogress = false;
					AddOrDeductPointsToIncrement(type, incrementPointsForServer);
					incrementPointsForServer = 0;
					// Status -1 passes silently; any other failure throws after the points have
					// been restored.
					if (result.statusCode != -1)
					{
						throw new UnityException("LDB /Ranks failed code " + result.statusCode + " ,error" + result.error);
					}
				}),
				incrementPointsForServer
			);
		}

		/// <summary>
		/// For each leaderboard type, stores the version the server lists under
		/// data.leaderboards_versions, keyed by the lower-case type name; for example,
		/// GLOBAL_WEEKLY is read from global_weekly.
		/// </summary>
		private void UpdateLastKnownVersions(JSONNode serverResponse)
		{
			foreach (LeaderboardTypes.Types type in Enum.GetValues(typeof(LeaderboardTypes.Types)))
				{
					var newVersion = serverResponse["data"]["leaderboards_versions"][type.ToString().ToLower()].AsInt;
					MHPlayerPrefs.SetPref(PrefType.INT, "ldb_last_known_version_" + type.ToString(), newVersion);
				}
		}

		/// <summary>
		/// Sends 36 fake weekly users: four point levels from 1 to 4, with nine users at each
		/// level. Each user is deleted, registered under a fake name and fbid, then given points
		/// through Ranks, and each step starts in the success callback of the step before it.
		/// </summary>
		public void MakeFakeUsersForWeeklyLdb()
		{
			var paramList = new Dictionary<string, string>();
			// Debug builds post under the game name "editor", while other builds use the
			// configured leaderboard game.
			if (Debug.isDebugBuild)
			{
				paramList.Add("game", "editor");
			}
			else
			{
				paramList.Add("game", ConfigMain.Leaderboard_game);
			}
			paramList.Add("type", LeaderboardTypes.Types.GLOBAL_WEEKLY.ToString().ToLower());

			for (var fakeWins = 1; fakeWins < 5; fakeWins++)
			{
				for (var i = 0; i < 9; i++)
				{
					// Ids and names combine the user index, the point level and the OS user name;
					// for example, i=2 and fakeWins=3 give session_fake_2_3_ followed by that
					// name.
					var fakeSessionID = "session_fake_" + i + "_" + fakeWins + "_" + System.Environment.UserName;
					var fakeName = "user_fake_" + i + "__" + fakeWins + System.Environment.UserName;
					var request = new WebRequest();
					request.Execute(GetLeaderboardApiUrl(1, "DeleteUser"),
                		paramList,
	                    new WebRequest.WebRequestCallback(result =>
		   		 	{
		   		 		paramList["name"] = fakeName;
		   		 		paramList["fbid"] = "100000000000001";
		   		 		request = new WebRequest();
		   		 		request.Execute(GetLeaderboardApiUrl(1, "UserData"),
		                paramList,
		                new WebRequest.WebRequestCallback(result2 =>
				   		 	{
				   		 		paramList["points"] = fakeWins + "";
				   		 		request = new WebRequest();
				   		 		request.Execute(GetLeaderboardApiUrl(1, "Ranks"),
				                paramList,
				                new WebRequest.WebRequestCallback(result3 =>
						   		 	{
						   		 		Logger.Warn("LeaderboardMakeFakeUsers RanksUpdate with success");
						   		 	},
						   		 	result3 => 
						   		 	{
						   		 		Logger.Warn("LeaderboardMakeFakeUsers RanksUpdate failed" + result3.response + result3.statusCode);
						   		 	}
				                ),
		                		new Dictionary<string, string> { {"client_session", fakeSessionID} },
		                		true);
				   		 	},
				   		 	result2 => 
				   		 	{
				   		 		Logger.Warn("LeaderboardMakeFakeUsers UserDataUpdate failed" + result2.response + result2.statusCode);
				   		 	}
		                ),
		                new Dictionary<string, string> { {"client_session", fakeSessionID} },
		                 true);
		   		 	},
		   		 	result => 
		   		 	{
		   		 		Logger.Warn("LeaderboardMakeFakeUsers DeleteUserUpdate failed" + result.response + result.statusCode);
		   		 	}
	                ),
	                new Dictionary<string, string> { {"client_session", fakeSessionID} },
	                 true);
				}
			}
		}
	}
}

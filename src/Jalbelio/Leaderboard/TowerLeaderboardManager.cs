/*
 * Keeps the daily tower leaderboard (TOWER_DAILY) in step with the server, using leaderboard API
 * version 2 and the current CIL document id as the player's leaderboard identity. The constructor
 * adds listeners for the user manager, the tower storage and the CIL manager. The user-data post
 * waits until the CIL manager has data, and each CIL document update retries it while no
 * connection is established. Once a post succeeds, the stored current score is set as the absolute
 * point total and ranks are fetched; each tournament round end repeats that score push. The
 * dataRequestInProgress and rankRequestInprogress flags keep at most one request of each kind in
 * flight.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using AlraVex;
using Jalbelio.Events;
using Jalbelio.CIL;
using System;

namespace Jalbelio.Leaderboard
{
	// Inside the namespace, so ConfigMain names ConfigManager.ConfigMain rather than the type.
	using static ConfigManager;

	public class TowerLeaderboardManager : LeaderboardBase
	{
		protected bool requestRanksAtInit = true;
		/// <summary>
		/// True from the moment a user-data request is sent until either callback runs; while it is
		/// set, SendUserDataToServer returns at once.
		/// </summary>
		protected bool dataRequestInProgress;
		/// <summary>
		/// These three fields are set only by the sticky provider listeners in AddListeners: cil
		/// gates SendUserDataToServer, and storage supplies the score pushed on each update.
		/// </summary>
		protected UserManager userManager;
		protected CILManager cil;
		protected PlayerStorageTowerBase storage;

        public TowerLeaderboardManager()
        {
			// Unlike the weekly manager, this one adds its listeners and announces itself as
			// provider at once, without waiting for the user manager.
			AddListeners();

			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<LeaderboardBase>(this));
        }

		protected void AddListeners()
		{
			EventBus.Instance.AddListener<NavigationChannelTournament.TournamentRoundEnd>(this, AtRoundEnd);
			EventBus.Instance.AddListener<CilEventChannel.DocumentUpdate>(this, AtCilUpdate);
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, (ev) => {
				userManager = ev.instance;
			});
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase>>(this, (ev) => {
				storage = ev.instance;
			});
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<CILManager>>(this, (ev) => {
				cil = ev.instance;
			});
		}

        protected void AtRoundEnd(NavigationChannelTournament.TournamentRoundEnd ev)
        {
            UpdateLeaderboardWithCurrentScore();
        }

		/// <summary>
		/// Tower requests use leaderboard API version 2, and the fake-user helpers below build
		/// their URLs with it as well.
		/// </summary>
		protected override int GetLeaderboardApiVersion()
		{
			return 2;
		}

        public override void SendUserDataToServer()
		{
			if (dataRequestInProgress)
			{
				return;
			}

			// Without a CIL document there is no leaderboard id to send, so the call stops before
			// setting dataRequestInProgress; AtCilUpdate calls it again when a document arrives.
			if (cil == null || !cil.HasData())
			{
				this.Log<string>(new string[] {"Aborting update - no CIL"});
                return;
			}

			dataRequestInProgress = true;

			Dictionary<string, string> paramList = new Dictionary<string, string>();
			// The identity is refreshed from the current CIL id on every post, so a new document
			// changes the id sent from then on.
			ldbIdentifier = cil.currentDocument.cilID.ToString();

			// Missing Facebook data only drops name and fbid; an exception from the user lookup is
			// logged, and the post still goes out.
			try
			{
				if (userManager.userPlayer.HasFacebookId())
				{
					Debug.Log("SendUserDataToServer add fbid ");
					paramList.Add("name", userManager.userPlayer.GetFirstName());
                    paramList.Add("fbid", userManager.userPlayer.GetFacebookId());	
				} else {
					Debug.Log("SendUserDataToServer - don't have FB data for user " + userManager.userPlayer.GetFirstName());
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
						// Success pushes the current score and fetches ranks at once, without
						// recording server versions as the weekly manager does.
						connectionEstablied = true;
						dataRequestInProgress = false;
						UpdateLeaderboardWithCurrentScore();
					},
					result =>
					{
						dataRequestInProgress = false;
						// Failures with status -1, and all failures in debug builds, only clear
						// the flag; any other failure throws.
						if (result.statusCode != -1 && !Debug.isDebugBuild)
						{
							throw new UnityException("LeaderboardManager/UserData failed" + result.response + result.statusCode);
						}
					}
				)
			);
		}

		/// <summary>
		/// Unlike the weekly version, this reads the pending increment without deducting it and
		/// keeps the old rank in currentRank until the reply replaces it, so a failed request
		/// leaves the points untouched.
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
			var incrementPointsForServer = GetPointsToIncrement(type);
			GetRanks(type, 
				new WebRequest.WebRequestCallback(result =>
				{
					// The reply is parsed as tower rank data, which also carries a first-place
					// entry that is logged below when present.
					var ranksResponse = new TowerLeaderboardRanksServerData(type, result.GetResponseAsJSON());
					currentRank[type] = ranksResponse;

					if (ranksResponse.HasLastVersionData())
					{
						AfterRanksUpdate(type, ranksResponse.GetLastVersionVersion(), ranksResponse.GetLastVersionReward());
						MHPlayerPrefs.SetPref(PrefType.INT, "ldb_last_week_version_" + type.ToString(), ranksResponse.GetLastVersionVersion());
					}
					MHPlayerPrefs.SetPref(PrefType.INT, "ldb_last_known_version_" + type.ToString(), ranksResponse.GetCurrentVersion());
					if (enabledLogging)
					{
						foreach (var it in ranksResponse.modalRanks4)
						{
							UnityEngine.Debug.LogFormat("LDB Rank {0}=>{1} Points {2}=>{3} Name {4}",
								it.visibleRankBeforeAnim,
								it.visibleRankAfterAnim,
								it.visiblePointsBeforeAnim,
								it.visiblePointsAfterAnim,
								it.name);
						}
						if (ranksResponse.leaderboardFirstPlace != null)
                        {
							UnityEngine.Debug.LogFormat("LDB First place Rank {0}=>{1} Points {2}=>{3} Name {4}",
								
								ranksResponse.leaderboardFirstPlace.visibleRankBeforeAnim,
								ranksResponse.leaderboardFirstPlace.visibleRankAfterAnim,
								ranksResponse.leaderboardFirstPlace.visiblePointsBeforeAnim,
								ranksResponse.leaderboardFirstPlace.visiblePointsAfterAnim,
								ranksResponse.leaderboardFirstPlace.name);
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
					// Status -1 passes silently; any other failure status throws.
					if (result.statusCode != -1)
					{
						throw new UnityException("LDB /Ranks failed code " + result.statusCode);
					}
				}),
				incrementPointsForServer
			);		
		}

        /// <summary>
        /// Does nothing before the first successful user-data post. Otherwise it sets the daily
        /// tower points to the stored current score as an absolute value rather than an increment,
        /// then fetches ranks for that board.
        /// </summary>
        protected void UpdateLeaderboardWithCurrentScore()
        {
            if (!connectionEstablied)
            {
                return;
            }

			SetPointsAbsolute(LeaderboardTypes.Types.TOWER_DAILY, storage.ScoreCurrentMemory);



			FetchRankDataFromServer(LeaderboardTypes.Types.TOWER_DAILY);
        }
        
        /// <summary>
        /// A document update acts only while no connection is established; after that it does
        /// nothing, and ldbIdentifier keeps the id sent with the last post.
        /// </summary>
        protected void AtCilUpdate(CilEventChannel.DocumentUpdate ev)
        {
			if (!connectionEstablied)
			{
				SendUserDataToServer();
			}
		}

		/// <summary>
		/// Sends nine fake daily users, with i from 0 to 8 and i*1000 points each; for example, i=3
		/// posts 3000. Each user is deleted, registered with a fake name and fbid, then scored
		/// through Ranks, and each step runs inside the success callback of the step before it.
		/// Every request carries that user's client_session and ldb_id.
		/// </summary>
		public void MakeFakeUsersForTowerDailyLdb()
		{
			var paramList = new Dictionary<string, string>();
			if (Debug.isDebugBuild)
			{
				paramList.Add("game", "editor");
			}
			else
			{
				paramList.Add("game", ConfigMain.Leaderboard_game);
			}
			paramList.Add("type", LeaderboardTypes.Types.TOWER_DAILY.ToString().ToLower());

			for (var i = 0; i < 9; i++)
			{
				// fakeWins equals i, so the first fake user gets 0 points and the last gets 8000.
				var fakeWins = i;
				// The ldb_id header stands in for a CIL id, since version 2 requests are keyed by
				// it as well as by the session.
				var fakeLdbId = "cil_id_fake_" + i + "_" + System.Environment.UserName;
				var fakeSessionID = "session_fake_" + i + "_" + fakeWins + "_" + System.Environment.UserName;
				var fakeName = "user_fake_" + i + "__" + fakeWins + System.Environment.UserName;
				var request = new WebRequest();
				request.Execute(GetLeaderboardApiUrl(GetLeaderboardApiVersion(), "DeleteUser"),
            		paramList,
                    new WebRequest.WebRequestCallback(result =>
	   		 	{
	   		 		paramList["name"] = fakeName;
	   		 		paramList["fbid"] = "fb_id_fake_111111111_" + fakeWins;
	   		 		request = new WebRequest();
	   		 		request.Execute(GetLeaderboardApiUrl(GetLeaderboardApiVersion(), "UserData"),
	                paramList,
	                new WebRequest.WebRequestCallback(result2 =>
			   		 	{
			   		 		paramList["points"] = fakeWins * 1000 + "";
			   		 		request = new WebRequest();
			   		 		request.Execute(GetLeaderboardApiUrl(GetLeaderboardApiVersion(), "Ranks"),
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
	                		new Dictionary<string, string> { {"client_session", fakeSessionID},{ "ldb_id", fakeLdbId} },
	                		true);
			   		 	},
			   		 	result2 => 
			   		 	{
			   		 		Logger.Warn("LeaderboardMakeFakeUsers UserDataUpdate failed" + result2.response + result2.statusCode);
			   		 	}
	                ),
	                new Dictionary<string, string> { {"client_session", fakeSessionID},{ "ldb_id", fakeLdbId} },
	                 true);
	   		 	},
	   		 	result => 
	   		 	{
	   		 		Logger.Warn("LeaderboardMakeFakeUsers DeleteUserUpdate failed" + result.response + result.statusCode);
	   		 	}
                ),
                new Dictionary<string, string> { {"client_session", fakeSessionID},{ "ldb_id", fakeLdbId} },
                 true);

			}
		}

		/// <summary>
		/// Registers a single fake player with 100000 daily tower points through the same delete,
		/// user-data and ranks chain, with its id, session and name built from the OS user name.
		/// </summary>
		public void CreateFakeUnbeatablePlayer()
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
			paramList.Add("type", LeaderboardTypes.Types.TOWER_DAILY.ToString().ToLower());

			var fakeLdbId = "cil_id_fake_pro_" + System.Environment.UserName;
			var fakeSessionID = "session_fake_pro_" + System.Environment.UserName;
			var fakeName = "user_fake_pro_" + System.Environment.UserName;
			var request = new WebRequest();
			request.Execute(GetLeaderboardApiUrl(GetLeaderboardApiVersion(), "DeleteUser"),
        		paramList,
                new WebRequest.WebRequestCallback(result =>
   		 	{
   		 		paramList["name"] = fakeName;
   		 		paramList["fbid"] = "fb_id_fake_222222222";
   		 		request = new WebRequest();
   		 		request.Execute(GetLeaderboardApiUrl(GetLeaderboardApiVersion(), "UserData"),
                paramList,
                new WebRequest.WebRequestCallback(result2 =>
		   		 	{
		   		 		paramList["points"] = 100000 + "";
		   		 		request = new WebRequest();
		   		 		request.Execute(GetLeaderboardApiUrl(GetLeaderboardApiVersion(), "Ranks"),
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
                		new Dictionary<string, string> { {"client_session", fakeSessionID},{ "ldb_id", fakeLdbId} },
                		true);
		   		 	},
		   		 	result2 => 
		   		 	{
		   		 		Logger.Warn("LeaderboardMakeFakeUsers UserDataUpdate failed" + result2.response + result2.statusCode);
		   		 	}
                ),
                new Dictionary<string, string> { {"client_session", fakeSessionID},{ "ldb_id", fakeLdbId} },
                 true);
   		 	},
   		 	result => 
   		 	{
   		 		Logger.Warn("LeaderboardMakeFakeUsers DeleteUserUpdate failed" + result.response + result.statusCode);
   		 	}
            ),
            new Dictionary<string, string> { {"client_session", fakeSessionID},{ "ldb_id", fakeLdbId} },
             true);
		}
	}
}

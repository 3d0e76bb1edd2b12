/*
 * In debug builds only, adds leaderboard test actions to the debug menu. Start subscribes to three
 * provider channels and caches the player storage, the user manager and the leaderboard manager.
 * When the leaderboard arrives, AddServerDebug runs and publishes one AddDebugFunction per menu
 * entry. Most entries change the daily tower score on the leaderboard manager, copy the new value
 * into storage.ScoreCurrentMemory, and then ask the server for fresh rank data. The actions read
 * storage and userManager only when they run, so those providers must have arrived by then.
 */
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;

namespace Jalbelio.Leaderboard
{
	public class DebugTowerLeaderboard : MHBehaviour
	{

		TowerLeaderboardManager ldbManager;
		PlayerStorageTowerBase storage;
		AlraVex.UserManager userManager;

		private void Start()
		{
			// Release builds return before base.Start and before any listener is added, so no
			// debug entries ever appear.
			if (!UnityEngine.Debug.isDebugBuild)
				return;
			
			base.Start();

			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase>>(this, (ev) => 
			{ 
				storage = ev.instance;
			});

			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<AlraVex.UserManager>>(this, (ev) =>
			{
				userManager = ev.instance;
			});

			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<LeaderboardBase>>(this, (ev) =>
			{ 
				// The cast throws if the provided leaderboard is not a TowerLeaderboardManager,
				// and then AddServerDebug is never reached, so no entries are added.
				ldbManager = (TowerLeaderboardManager)ev.instance;
				AddServerDebug();
			});
		}
	
		void AddServerDebug()
		{ 
			eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction() 
			{ 
				name = "Leaderboard/LDB purge", 
				function = () => 
				{ 
					// Sets the daily score to zero and publishes a score update of 0 on the
					// player's board bus, so board listeners see the reset as well.
					ldbManager.SetPointsAbsolute(LeaderboardTypes.Types.TOWER_DAILY, 0);
					userManager.userPlayer.gameData.board.myBus.Publish<BoardChannel.ScoreUpdateEvent>(new BoardChannel.ScoreUpdateEvent(0, 0, userManager.userPlayer));

					// The delete runs first; then, after a 0.5 s interval in the same tween
					// sequence, the user data is sent to the server again, always in that order.
					var s = DOTween.Sequence();
					s.AppendCallback(()=> 
					{ 
						ldbManager.DeleteUserData();
					});
					s.AppendInterval(0.5f);
					s.AppendCallback(() =>
					{ 
						ldbManager.SendUserDataToServer();
					});
					s.Play();
                }
			});

			eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction() {
				name = "Leaderboard/LDB set score 1100",
				function = () => 
				{
					ldbManager.SetPointsAbsolute(LeaderboardTypes.Types.TOWER_DAILY, 1100);
					// Each set entry writes the same value to both the leaderboard and the stored
					// score, then fetches the rank again so the shown standing follows the new
					// score.
					storage.ScoreCurrentMemory = 1100;
					ldbManager.FetchRankDataFromServer(LeaderboardTypes.Types.TOWER_DAILY);
				}
            });
            eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction()
            {
                name = "Leaderboard/LDB score +1000",
                function = () =>
                {
                    // This entry adds an increment instead of setting an absolute value; the
                    // stored score gets the same +1000, so the two stay equal if they were equal
                    // before.
                    ldbManager.AddOrDeductPointsToIncrement(LeaderboardTypes.Types.TOWER_DAILY, 1000);
					storage.ScoreCurrentMemory += 1000;
                    ldbManager.FetchRankDataFromServer(LeaderboardTypes.Types.TOWER_DAILY);
                }
            });
            eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction()
            {
                name = "Leaderboard/LDB score +10000",
                function = () =>
                {
                    ldbManager.AddOrDeductPointsToIncrement(LeaderboardTypes.Types.TOWER_DAILY, 10000);
					storage.ScoreCurrentMemory += 10000;
                    ldbManager.FetchRankDataFromServer(LeaderboardTypes.Types.TOWER_DAILY);
                }
            });
            eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction()
            {
                name = "Leaderboard/LDB set score 50000",
                function = () =>
                {
					ldbManager.SetPointsAbsolute(LeaderboardTypes.Types.TOWER_DAILY, 50000);
                    storage.ScoreCurrentMemory = 50000;
					ldbManager.FetchRankDataFromServer(LeaderboardTypes.Types.TOWER_DAILY);
                }
            });
            eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction()
            {
                name = "Leaderboard/LDB set score 100001",
                function = () =>
				{
					ldbManager.SetPointsAbsolute(LeaderboardTypes.Types.TOWER_DAILY, 100001);
                    storage.ScoreCurrentMemory = 100001;
                    ldbManager.FetchRankDataFromServer(LeaderboardTypes.Types.TOWER_DAILY);
                }
            });
			eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction()
			{
				name = "Leaderboard/LDB fake 9 users",
				function = () =>
				{
					ldbManager.MakeFakeUsersForTowerDailyLdb();
				}
			});
			eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction()
			{
				name = "Leaderboard/LDB fake PRO",
				function = () =>
				{
					ldbManager.CreateFakeUnbeatablePlayer();
				}
			});
			eventBus.Publish<DebugChannel.AddDebugFunction>(new DebugChannel.AddDebugFunction()
			{
				name = "Leaderboard/LDB refresh",
				function = () =>
				{
					ldbManager.FetchRankDataFromServer(LeaderboardTypes.Types.TOWER_DAILY);
				}
			});
		}

	}
}

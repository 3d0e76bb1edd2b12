/*
 * Shows a one-time toast with the points and rank from the last finished leaderboard version, then
 * destroys itself. The Init that takes an event bus waits for the LeaderboardBase provider and
 * uses a stored version number to decide whether the result is new. It then either plays the
 * slide-in, hold and slide-out sequence or calls Finished at once. Both paths end in Finished,
 * which announces the close on the board bus and drops all listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using Jalbelio;
using Jalbelio.Base;
using Jalbelio.Modals;
using Jalbelio.Events;
using Jalbelio.Leaderboard;

namespace Jalbelio.Leaderboard {
	public class TowerLeaderboardLastResult : MHBehaviour {

		private const string lastRewardVersionViewedKey = "tower_ldb_reward_version_viewed";

		public Text text;
		public LeaderboardTypes.Types leaderboardType;
		public Transform tweenTarget;

		private LeaderboardBase ldbManager;
		private LeaderboardRanksServerData leaderboardRankData;
		private IEventBus boardBus;


		public int offScreenYPosition = 300;
		public float animationDuration = 0.5f;
		public float timeOnScreen = 4f;

		// Use this for initialization
		void Start () {
			base.Start();
		}

		/// <summary>
		/// Returns true only if the provider listener ran before AddListener returned and chose to
		/// show the toast; otherwise the initial false is returned.
		/// </summary>
		public bool Init(IEventBus boardBus, bool forceShow = false) {
			this.boardBus = boardBus;

			bool returnValue = false;
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<LeaderboardBase>>(this, delegate(StickyChannel.ProviderRequestAsync<LeaderboardBase> e) {
				ldbManager = e.instance;
				leaderboardRankData =  ldbManager.GetLatestRank(leaderboardType);
				if(leaderboardRankData != null) {

					// The default of -1 stands for nothing shown yet, so any version of 0 or
					// higher counts as newer.
					int lastShownVesrsion = (int)MHPlayerPrefs.GetPref(PrefType.INT, lastRewardVersionViewedKey, -1);

					int lastVersion = leaderboardRankData.GetLastVersionVersion();
					int lastRank = leaderboardRankData.GetLastVersionRank();
					int lastPoints = leaderboardRankData.GetLastVersionPoints();


					// Example: stored version 5, last version 6, rank 12, points 300, so the toast
					// is shown and 6 is saved. On the next call 6 > 6 fails, so Finished runs
					// without showing anything. forceShow skips all three checks.
					if( forceShow || (lastVersion > lastShownVesrsion && lastRank > 0 && lastPoints > 0)) {


						MHPlayerPrefs.SetPref(PrefType.INT, lastRewardVersionViewedKey, lastVersion);
						Init(leaderboardRankData.GetLastVersionPoints(), leaderboardRankData.GetLastVersionRank());
						returnValue = true;
					}
					else {
						Finished();
						returnValue = false;
					}
				}
				else {
					Finished();
					returnValue = false;
				}
			});

			return returnValue;

		}

		/// <summary>
		/// Relies on ldbManager and boardBus having been set by the other Init. With the default
		/// values the sequence runs 0.5 + 4 + 0.5 = 5 seconds before Finished is called.
		/// </summary>
		public void Init(int points, int rank) {

			ldbManager.ClearLastVersionReward(leaderboardType);

			text.text = Language.Get(text.GetComponent<MHTextLocalization>().localizationKey, new Dictionary<string, string>{ {"points", points.ToString()},  {"rank", rank.ToString()} });

			if (tweenTarget == null) {
				tweenTarget = transform;
			}

			RectTransform rt = tweenTarget.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(0, offScreenYPosition);



			Sequence sequence = DOTween.Sequence();
			sequence.AppendCallback(()=> {
				boardBus.Publish(new BoardChannel.ToastMessageOpened());
			});
			sequence.Append(rt.DOAnchorPosY(0, animationDuration, true).SetEase(Ease.Linear));
			sequence.AppendInterval(timeOnScreen);
			sequence.Append(rt.DOAnchorPosY(offScreenYPosition, animationDuration, true).SetEase(Ease.Linear));
			sequence.AppendCallback(Finished);

			sequence.Play();

		}

		public void Finished() {
			boardBus.Publish(new BoardChannel.ToastMessageClosed());
			boardBus.RemoveAllListeners(this);
			EventBus.Instance.RemoveAllListeners(this);
			Destroy(gameObject);
		}

	}
}

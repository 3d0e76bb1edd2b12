/*
 * Drives the tower leaderboard ranks panel and chooses between the normal layout and a top-four
 * layout. AutoUpdate picks the container, records its slot positions with LoadStartingPositions,
 * places each row at its before-animation position with PrearrangeSlotsPosition, and shows that
 * container. TriggerSlotDragAnimation then animates the same row list. When the slot animations
 * finish, ResetRankUpdatedDifferences copies the after-animation values into the before fields, so
 * the next arrangement starts from the settled state.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Jalbelio;
using Jalbelio.Leaderboard;
using Jalbelio.Events;
using Jalbelio.UI;
using AlraVex;

namespace Jalbelio.Leaderboard {
	public class TowerLeaderboardRanksViewModel : LeaderboardRanksViewModel {

        protected GameObject noDataFirstPlace;
		protected GameObject elementsTopFour;

		TowerLeaderboardManager towerLeaderboard;

		public bool autoPlayAnimation = false;

		/// <summary>
		/// Children are looked up by name. Transform.Find returns null for a missing child, so
		/// reading gameObject from it throws here.
		/// </summary>
		public override void Init() {
			elements = transform.Find("Elements").gameObject;
			elementsTopFour = transform.Find("ElementsTopFour").gameObject;
			errorNoWins = transform.Find("ErrorNoWins").gameObject;
			errorNoData = transform.Find("ErrorNoData").gameObject;
			highlightObject = elements.transform.Find("Highlight").gameObject;

            noDataFirstPlace = errorNoWins.transform.Find("FirstPosition").gameObject;

			LeaderboardAnimationsCallbacks[] callbacks = GetComponentsInChildren<LeaderboardAnimationsCallbacks>(true);

			// Only the first LeaderboardAnimationsCallbacks found, inactive ones included,
			// forwards its enter and exit events to this view.
			callbacks[0].AtEnterAnimationFinished.AddListener(delegate() {
				AtEnterAnimationFinished.Invoke();
			});

			callbacks[0].AtExitAnimationFinished.AddListener(delegate() {
				AtExitAnimationFinished.Invoke();
			});

			AtSlotAnimationsFinished.AddListener(delegate() { 
				ResetRankUpdatedDifferences();
			});

			animator = elements.GetComponent<Animator>();

			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<LeaderboardBase>>(this, AtLeaderboardManager);

			// ldb is checked right after subscribing; if it is still null, the no-data error is
			// shown.
			if(ldb == null) {
				Logger.Error("LDB noone responded to provider LeaderboardBase");
				ShowErrorNoData();
			}
		}

		override public void AtLeaderboardManager(StickyChannel.ProviderRequestAsync<LeaderboardBase> ev) {
			// The provider must be a TowerLeaderboardManager, or the cast throws. It is stored
			// before the base handler runs because AutoUpdate and PrearrangeSlotsPosition read it.
			towerLeaderboard = (TowerLeaderboardManager)ev.instance;
			base.AtLeaderboardManager(ev);

		}

		/// <summary>
		/// Slots are keyed by their after-animation order, and the same key records the slot's
		/// starting local position. Calling this for the other container overwrites those keys.
		/// </summary>
		private void LoadStartingPositions(GameObject container) {

			foreach (AlraVex.LeaderboardRankRowViewModel item in container.GetComponentsInChildren<LeaderboardRankRowViewModel>(true)) {

                // Never update these are order in modal object, if thats wrong go fix why
                slotsByOrderAfterAnim[item.orderInModalAfterAnim] = item;
                slotsOriginalLocalPositions[item.orderInModalAfterAnim] = item.gameObject.transform.localPosition;

			}

		}

		/// <summary>
		/// Each base view hides the top-four container; ShowElementsTopFour is the only one that
		/// shows it.
		/// </summary>
		public override void ShowErrorNoData() {
			base.ShowErrorNoData();
			elementsTopFour.SetActive(false);
		}

		public override void ShowErrorNoWins() {
			base.ShowErrorNoWins();
			elementsTopFour.SetActive(false);
		}

		public override void ShowElements() {
			base.ShowElements();
			elementsTopFour.SetActive(false);
		}

		private void ShowElementsTopFour() {
			elementsTopFour.SetActive(true);
			elements.SetActive(false);
			errorNoWins.SetActive(false);
			errorNoData.SetActive(false);

		}

		/// <summary>
		/// Example: a row with before order 2 and after order 1 is bound to slot 1 but placed at
		/// slot 2's recorded position, so the drag animation can move it up. Outside the top four,
		/// the first-place row goes into slot -1. All slots are hidden first, so only rows from the
		/// chosen list appear.
		/// </summary>
		protected override void PrearrangeSlotsPosition() {

			TowerLeaderboardRanksServerData data = (TowerLeaderboardRanksServerData) towerLeaderboard.GetLatestRank(type);
			List<LeaderboardRanksRow> rankPositionsList;

            bool isInTopFour = data.UserIsInTopFour();
			if(!isInTopFour) {
				rankPositionsList = data.modalRanks3;
			}
			else {
				rankPositionsList = data.modalRanks4;
			}

			foreach (LeaderboardRankRowViewModel slot in slotsByOrderAfterAnim.Values) {
				slot.SetVisibility(false);
			}

			defaultAvatarIndexesNotUsed.Clear();

            if(!isInTopFour) {
                PrearrangeSingleSlot(data.leaderboardFirstPlace, slotsByOrderAfterAnim[-1], -1);
            }

			foreach (LeaderboardRanksRow row in rankPositionsList) {
				PrearrangeSingleSlot(row, slotsByOrderAfterAnim[row.orderInModalAfterAnim], row.orderInModalBeforeAnim);

				if(row.isUser) {
					userRow = row;
					// When a rank-up animation will play and the user has an old rank, the user's
					// row first shows that old rank.
					if(HasInAnimationForRankUp() && HasRankUpAnimation() && userRow.HasOldRank()) {
						userRow.visibleRankBeforeAnim = userRow.oldRank;
					}
				}

				Logger.Info("Leaderboard ranks [" + row.orderInModalAfterAnim + "] " + row.rank.ToString() + " " + row.points.ToString() + " points " + (row.name == null ? "null" : row.name) + (row.isUser ? " ME " : string.Empty));
			}

		}

		/// <summary>
		/// Non-user rows get a default avatar index from GetUniqueDefaultAvatar before binding. The
		/// order argument selects which recorded position the slot starts at.
		/// </summary>
		private void PrearrangeSingleSlot(LeaderboardRanksRow row, LeaderboardRankRowViewModel rowView, int order) {
			
			RectTransform rect = rowView.gameObject.GetComponent<RectTransform>();
			if(!row.isUser) {
				row.GetDummyPlayer().defaultPictureAvatarIndex = GetUniqueDefaultAvatar();
			}
			rowView.AttachModel(row);
			rect.localPosition = slotsOriginalLocalPositions[order];
			rowView.SetVisibility(true);
			if(rowView.pointsNumber != null) {
                Logger.Info("Leaderboard ranks in view " + rowView.pointsNumber.text + " activeInHierarchy " + rowView.pointsNumber.gameObject.activeInHierarchy);
			}
		}

        protected override void AutoUpdate() {

            if(towerLeaderboard == null) {
                return;
            }

            // Without ranks the no-data error is shown. With ranks but the user absent, the
            // no-wins error is shown, holding the first-place row when the server sent one.
            if(towerLeaderboard.HasRanksFor(type)) {

                TowerLeaderboardRanksServerData data = (TowerLeaderboardRanksServerData) towerLeaderboard.GetLatestRank(type);

                if(data.UserIsInLeaderboard()) {

					// The container must be loaded before PrearrangeSlotsPosition, which reads the
					// recorded slots. The drag animation plays automatically only when
					// autoPlayAnimation is set and a rank-up is pending.
					if(data.UserIsInTopFour()) {
						LoadStartingPositions(elementsTopFour);
						PrearrangeSlotsPosition();
						ShowElementsTopFour();
					}
					else {
						LoadStartingPositions(elements);
						PrearrangeSlotsPosition();
						ShowElements();
					}

                    if(HasRankUpAnimation() && autoPlayAnimation) {
                        TriggerSlotDragAnimation();
                    }
                }
                else {
                    LeaderboardRankRowViewModel row = noDataFirstPlace.GetComponent<TowerLeaderboardRankRowViewModel>();
                    if(data.leaderboardFirstPlace != null) {
                        row.AttachModel(data.leaderboardFirstPlace);
                        row.gameObject.SetActive(true);
                    }
                    else {
                        row.gameObject.SetActive(false);
                    }
                    ShowErrorNoWins();
                }
            }
            else {
                ShowErrorNoData();
            }
        }

		public override void TriggerSlotDragAnimation() {

			// SwipeAnimationFinished runs first. With no ranks, AtSlotAnimationsFinished is
			// invoked right away, so listeners waiting on it, such as the modal's close step,
			// still proceed.
			SwipeAnimationFinished();

			if(ldb == null || !ldb.HasRanksFor(type)) {
				AtSlotAnimationsFinished.Invoke();
				return;
			}

			TowerLeaderboardRanksServerData data = (TowerLeaderboardRanksServerData) towerLeaderboard.GetLatestRank(type);

			if(data.UserIsInTopFour()) {
				TriggerSlotDragAnimationForRows(data.modalRanks4);
			}
			else {
				TriggerSlotDragAnimationForRows(data.modalRanks3);
			}

		}

		/// <summary>
		/// All three row lists are reset because they can hold separate row objects. Without
		/// ranks there is nothing to reset.
		/// </summary>
		protected void ResetRankUpdatedDifferences() {

			if(towerLeaderboard == null || towerLeaderboard.GetLatestRank(type) == null) {
				return;
			}

			TowerLeaderboardRanksServerData data = (TowerLeaderboardRanksServerData) towerLeaderboard.GetLatestRank(type);

			// Copying the after values into the before fields makes the orders equal, so a later
			// UpdateWithRow on a row view takes its after-values branch.
			foreach (LeaderboardRanksRow row in data.serverRanks) {
				row.visibleRankBeforeAnim = row.visibleRankAfterAnim;
                row.visiblePointsBeforeAnim = row.visiblePointsAfterAnim;
                row.orderInModalBeforeAnim = row.orderInModalAfterAnim;
			}

			foreach (LeaderboardRanksRow row in data.modalRanks3) {
				row.visibleRankBeforeAnim = row.visibleRankAfterAnim;
                row.visiblePointsBeforeAnim = row.visiblePointsAfterAnim;
                row.orderInModalBeforeAnim = row.orderInModalAfterAnim;
			}

			foreach (LeaderboardRanksRow row in data.modalRanks4) {
				row.visibleRankBeforeAnim = row.visibleRankAfterAnim;
                row.visiblePointsBeforeAnim = row.visiblePointsAfterAnim;
                row.orderInModalBeforeAnim = row.orderInModalAfterAnim;
			}
		}

	}
}

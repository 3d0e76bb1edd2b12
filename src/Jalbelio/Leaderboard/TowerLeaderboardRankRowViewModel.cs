/*
 * Row view for one tower leaderboard entry. It attaches an avatar prefab, then fills rank, points,
 * crown and background from its row model, showing before- or after-animation values depending on
 * whether the row will move.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalbelio.Events;
using AlraVex;

namespace Jalbelio.Leaderboard {
	public class TowerLeaderboardRankRowViewModel : LeaderboardRankRowViewModel {


		public Text rankText;
		public Text scoreText;
		public Image backgroundImage;
		public GameObject crownHolder;

		protected override void Init() {
			EventBus.Instance.Publish(new SlotChannel.AttachPrefab("Avatar", "Avatar", "slot_ldb_rank_avatar", delegate(GameObject go) {
				avatar = go.GetComponent<BaseAvatarView>();
			}, gameObject, true));
		}

		/// <summary>
		/// When the row's modal order changes, the before-animation rank and points are shown so
		/// the slide can play, and UpdateWithDataAfterAnim switches to the after values later.
		/// Otherwise the after values are shown at once. The crown appears only for visible rank 1.
		/// </summary>
		protected override void UpdateWithRow() {
            if(myRow ==  null) {
                return;
            }

			rankText.text = myRow.visibleRankBeforeAnim.ToString();

			if(myRow.orderInModalBeforeAnim != myRow.orderInModalAfterAnim) {

				scoreText.text = myRow.visiblePointsBeforeAnim.ToString();

				if(myRow.visibleRankBeforeAnim == 1) {
					crownHolder.SetActive(true);
				}
				else {
					crownHolder.SetActive(false);
				}
			}
			else {
				rankText.text = myRow.visibleRankAfterAnim.ToString();

				scoreText.text = myRow.visiblePointsAfterAnim.ToString();
				if(myRow.visibleRankAfterAnim == 1) {
					crownHolder.SetActive(true);
				}
				else {
					crownHolder.SetActive(false);
				}
			}

			if(myRow.isUser) {
				backgroundImage.sprite = backgroundForUser;
				// Uses the avatar stored by the AttachPrefab callback in Init. The user's avatar
				// takes the UserManager player; other rows use their dummy player.
				EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, delegate(StickyChannel.ProviderRequestAsync<UserManager> ev) {
					avatar.AttachModel(ev.instance.userPlayer);
				});
			}
			else {
				backgroundImage.sprite = backgroundForOpponent;
				avatar.AttachModel(myRow.GetDummyPlayer());
			}
		}

		public override void UpdateWithDataAfterAnim() {
			rankText.text = myRow.visibleRankAfterAnim.ToString();
			scoreText.text = myRow.visiblePointsAfterAnim.ToString();
			if(myRow.visibleRankAfterAnim == 1) {
				crownHolder.SetActive(true);
			}
			else {
				crownHolder.SetActive(false);
			}
		}

	}
}

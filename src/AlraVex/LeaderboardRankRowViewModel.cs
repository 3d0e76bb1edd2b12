using UnityEngine;
using UnityEngine.UI;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Leaderboard;

namespace AlraVex
{
	/// <summary>
	/// One row of the ranks: a player's rank, points and avatar. It rests in the slot of
	/// orderInModalAfterAnim; a row that moves shows its values from before the animation until
	/// UpdateWithDataAfterAnim.
	/// </summary>
	public class LeaderboardRankRowViewModel : MHBehaviour
	{
		public int orderInModalAfterAnim;
		public Text rankNumber;
		public Text pointsNumber;
		public BaseAvatarView avatar;
		public Sprite backgroundForUser;
		public Sprite backgroundForOpponent;

		protected LeaderboardRanksRow myRow;

		void Awake()
		{
			Init();
		}

		protected virtual void Init()
		{
		}

		public void AttachModel(LeaderboardRanksRow row)
		{
			myRow = row;
			UpdateWithRow();
		}

		public void SetVisibility(bool visible)
		{
			gameObject.SetActive(visible);
		}

		protected virtual void UpdateWithRow()
		{
			bool moves = myRow.orderInModalBeforeAnim != myRow.orderInModalAfterAnim;
			rankNumber.text = (moves ? myRow.visibleRankBeforeAnim : myRow.visibleRankAfterAnim).ToString();
			pointsNumber.text = (moves ? myRow.visiblePointsBeforeAnim : myRow.visiblePointsAfterAnim).ToString();
			if (myRow.isUser) {
				EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, ev => avatar.AttachModel(ev.instance.userPlayer));
			} else {
				avatar.AttachModel(myRow.GetDummyPlayer());
			}
		}

		public virtual void UpdateWithDataAfterAnim()
		{
			rankNumber.text = myRow.visibleRankAfterAnim.ToString();
			pointsNumber.text = myRow.visiblePointsAfterAnim.ToString();
		}

		void OnDestroy()
		{
			EventBus.Instance.RemoveAllListeners(this);
		}
	}
}

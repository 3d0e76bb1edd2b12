using UnityEngine;
using UnityEngine.UI;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Navigation;
using static AlraVex.MHNavigationChannel;

namespace Jalbelio.Coins
{
	/// <summary>
	/// The frame of a balance: in its open state the add button opens the shop (inside a shop it is
	/// closed), and the timer to the next free reward shows unless forceNoTimer.
	/// </summary>
	public class CoinsBalanceVM : MHBehaviour
	{
		public Button addButton;
		public GameObject timer;
		public bool forceNoTimer;

		void Awake()
		{
			addButton.onClick.AddListener(() => EventBus.Instance.Publish(new NavigationChannel.Open(new MagicShopMetaScreen())));
		}

		public void ChangeState(bool open)
		{
			addButton.gameObject.SetActive(open);
		}

		void Update()
		{
			timer.SetActive(!forceNoTimer);
		}
	}
}

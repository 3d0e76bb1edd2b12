using DRADAFEN;
using Jalbelio.Events;

namespace Jalbelio.AdsFree
{
	/// <summary>
	/// Rewarded ads: an ad starts playing, ends (result tells whether it was watched to the end),
	/// and a watch button was shown in a shop.
	/// </summary>
	public class RewardedAdChannel : GameEvent
	{
		public class WatchStart : RewardedAdChannel {}

		public class WatchEnd : RewardedAdChannel
		{
			public bool result;

			public WatchEnd(bool result)
			{
				this.result = result;
			}
		}

		public class WatchButtonVisible : RewardedAdChannel
		{
			public ShopType shopType;
			public IRewardedAdPackage package;

			public WatchButtonVisible(ShopType shopType, IRewardedAdPackage package)
			{
				this.shopType = shopType;
				this.package = package;
			}
		}
	}
}

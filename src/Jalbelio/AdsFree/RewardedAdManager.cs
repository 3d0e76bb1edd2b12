/*
 * Exposes the ads network's rewarded video as IRewardedAdProvider and offers itself on the event
 * bus when constructed; each ad's start and end, with whether it was watched, go out as
 * RewardedAdChannel events.
 */
using Jalbelio.Base;
using Jalbelio.Events;
using RewardedAds;

namespace Jalbelio.AdsFree
{
	/// <summary>
	/// The rewarded ads of the ads network, provided as IRewardedAdProvider.
	/// </summary>
	public class RewardedAdManager : MHModel, IRewardedAdProvider
	{
		public RewardedAdManager() : base()
		{
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<IRewardedAdProvider>(this));
		}

		public bool HasAd()
		{
			return RewardedVideo.IsReady();
		}

		public void WatchAd()
		{
			// Published before Show, so listeners hear WatchStart before the matching WatchEnd.
			EventBus.Instance.Publish(new RewardedAdChannel.WatchStart());
			RewardedVideo.Show(delegate(bool watched) {
				Log("Rewarded ad watched: " + watched);
				EventBus.Instance.Publish(new RewardedAdChannel.WatchEnd(watched));
			});
		}
	}
}

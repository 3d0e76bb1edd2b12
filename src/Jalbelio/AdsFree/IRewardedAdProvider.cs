namespace Jalbelio.AdsFree
{
	/// <summary>
	/// Plays rewarded ads; the end of an ad comes as RewardedAdChannel.WatchEnd.
	/// </summary>
	public interface IRewardedAdProvider
	{
		bool HasAd();
		void WatchAd();
	}
}

// Stand-in for the ads network's rewarded videos: no ad is ever loaded, so none is ready and showing one fails.
using System;

namespace RewardedAds
{
	public static class RewardedVideo
	{
		public static bool IsReady()
		{
			return false;
		}

		// Calls back with whether the ad was watched to the end.
		public static void Show(Action<bool> onFinished)
		{
			UnityEngine.Debug.Log("RewardedVideo: no ad to show");
			onFinished(false);
		}
	}
}

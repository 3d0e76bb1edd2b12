using Jalbelio.AdsFree;

namespace MHAds.Module
{
	/// <summary>
	/// Rewarded ads: the ads provider and the wait between two rewards.
	/// </summary>
	[System.Serializable]
	public class RewardedAdMHModule : MHModule
	{
		public MHModuleProperty secondsCD = new MHModuleProperty("secondsCD", 60 * 60);

		public RewardedAdCooldownDiamonds cooldown;

		public override void AtStartApp()
		{
			cooldown = new RewardedAdCooldownDiamonds();
			new RewardedAdManager();
		}
	}
}

using Jalbelio.Currencies.Rewards;
using MHAds.Module;

namespace Jalbelio.AdsFree
{
	/// <summary>
	/// The wait between two diamond rewards for watching an ad, on RewardedAdMHModule's period.
	/// </summary>
	public class RewardedAdCooldownDiamonds : RewardCooldown<RewardedAdCooldownDiamonds>
	{
		public RewardedAdCooldownDiamonds() : base("ppKeyRewardedAdDiamondsLastClaim",
			GetMHModule<RewardedAdMHModule>().secondsCD.AsInt, 1)
		{
		}
	}
}

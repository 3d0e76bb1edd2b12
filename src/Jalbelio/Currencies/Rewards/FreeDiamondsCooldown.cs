using Jalbelio.Diamonds;

namespace Jalbelio.Currencies.Rewards
{
	/// <summary>
	/// The daily free diamonds, on DiamondsMHModule's period and quantity.
	/// </summary>
	public class FreeDiamondsCooldown : RewardCooldown<FreeDiamondsCooldown>
	{
		public FreeDiamondsCooldown() : base("ppKeyFreeDiamondsLastClaim",
			GetMHModule<DiamondsMHModule>().dailySecondsCD.AsInt, GetMHModule<DiamondsMHModule>().dailyQuantity.AsInt)
		{
		}
	}
}

using Jalbelio.Coins;

namespace Jalbelio.Currencies.Rewards
{
	/// <summary>
	/// The daily free coins, on CoinsMHModule's period and quantity.
	/// </summary>
	public class FreeCoinsCooldown : RewardCooldown<FreeCoinsCooldown>
	{
		public FreeCoinsCooldown() : base("ppKeyFreeCoinsLastClaim",
			GetMHModule<CoinsMHModule>().dailySecondsCD.AsInt, GetMHModule<CoinsMHModule>().dailyQuantity.AsInt)
		{
		}
	}
}

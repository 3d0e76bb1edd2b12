namespace Jalbelio.Currencies.Rewards
{
	/// <summary>
	/// The daily free magic, on MagicMHModule's period and quantity.
	/// </summary>
	public class FreeMagicCooldown : RewardCooldown<FreeMagicCooldown>
	{
		public FreeMagicCooldown() : base("ppKeyFreeMagicLastClaim",
			GetMHModule<MagicMHModule>().dailySecondsCD.AsInt, GetMHModule<MagicMHModule>().dailyQuantity.AsInt)
		{
		}
	}
}

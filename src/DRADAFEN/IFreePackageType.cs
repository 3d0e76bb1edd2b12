namespace DRADAFEN
{
	/// <summary>
	/// How a free package is earned: once a day, or by watching an ad.
	/// </summary>
	public enum IFreePackageType
	{
		DailyFree,
		AdsReward
	}
}

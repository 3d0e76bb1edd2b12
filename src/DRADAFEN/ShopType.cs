namespace DRADAFEN
{
	/// <summary>
	/// The shops a package can be listed in.
	/// </summary>
	public enum ShopType
	{
		defaultShop,
		zeroShop,
		welcomeShop,
		narrowLoss,
		convertDuringRound
	}
}

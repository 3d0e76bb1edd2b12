namespace DRADAFEN
{
	/// <summary>
	/// A package earned by watching an ad.
	/// </summary>
	public interface IRewardedAdPackage
	{
		void ProductWasViewedInShop(ShopType type);
	}
}

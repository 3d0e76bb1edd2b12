namespace DRADAFEN
{
	/// <summary>
	/// A package given for free, shown in the shop as a free row.
	/// </summary>
	public interface IFreePackage
	{
		IFreePackageType GetFreeType();
		void ProductWasViewedInShop(ShopType type);
		string GetSku();
		IAPProduct GetFirstProduct();
	}
}

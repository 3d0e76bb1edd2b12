namespace Jalbelio.Events
{
	/// <summary>
	/// Cross-promotion: a sale shown as a shop, and an interstitial closed.
	/// </summary>
	public class XPromoChannel : GameEvent
	{
		public class XPromoSaleOpened : XPromoChannel
		{
			public ShopModel shopModel;

			public XPromoSaleOpened(ShopModel shopModel)
			{
				this.shopModel = shopModel;
			}
		}

		public class XPromoClosed : XPromoChannel {}
	}
}

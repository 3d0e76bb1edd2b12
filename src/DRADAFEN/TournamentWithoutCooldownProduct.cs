using Jalbelio.Currencies;
using Jalbelio.Events;

namespace DRADAFEN
{
	/// <summary>
	/// Tournament passes credited from a package. The quantity is the first sku token.
	/// </summary>
	public class TournamentWithoutCooldownProduct : IAPProduct
	{
		public const int SKU_INDEX_QUANTITY = 0;

		public TournamentWithoutCooldownProduct(string name = "") : base(name)
		{
			currencyName = CurrencyName.TournamentWithoutCooldown;
		}

		/// <summary>
		/// success and skippedFlow credit the passes; other results credit nothing.
		/// </summary>
		public override void Consume(PurchaseResult result)
		{
			if (result == PurchaseResult.success || result == PurchaseResult.skippedFlow)
			{
				EventBus.Instance.Publish(new CurrenciesChannel.UpdateCurrencyQuantity<Currency.TournamentWithoutCooldown>(
					quantity, CurrencyUpdateSource.Shop));
			}
		}

		/// <summary>
		/// Reads token 0 as the quantity; a non-number gives false.
		/// </summary>
		public static bool TryParse(string sku, string[] skuTokens, out TournamentWithoutCooldownProduct product)
		{
			int quantity;
			if (skuTokens == null || skuTokens.Length == 0 || !int.TryParse(skuTokens[SKU_INDEX_QUANTITY], out quantity))
			{
				product = null;
				return false;
			}
			product = new TournamentWithoutCooldownProduct(sku);
			product.quantity = quantity;
			return true;
		}
	}
}

/*
 * A diamond product that publishes its quantity as a diamond currency update when a purchase
 * succeeds or its flow is skipped, and otherwise does nothing. Unlike the coin product it never
 * touches paying status. Its static TryParse builds one from SKU tokens, with the quantity in
 * token 0.
 */
using System;
using Jalbelio.Base;
using Jalbelio.Currencies;
using Jalbelio.Events;
using static Jalbelio.Events.StickyChannel;
using AlraVex;

namespace DRADAFEN
{
	public class DiamondProduct : IAPProduct
	{
        public const int SKU_INDEX_QUANTITY = 0;
        public const int SKU_INDEX_DIAMONDS = 1;
		public const int MAKE_DOLPHIN_MINIMUM_DIAMONDS_VALUE = 100;

		UserManager userManager;

		public DiamondProduct(string name = "") : base(name)
		{
			currencyName = CurrencyName.Diamonds;
		}

		public DiamondProduct(int quantity, string name = "") : base(name)
		{
			currencyName = CurrencyName.Diamonds;
			this.quantity = quantity;
		}
		
        public override void Consume(PurchaseResult result)
		{
			// success and skippedFlow both credit diamonds; failed, canceled and any other result
			// return without effect.
			switch(result)
			{
				case PurchaseResult.success:
					AddDiamonds();
				break;
				case PurchaseResult.skippedFlow:
					AddDiamonds();
                break;
				default:
					return;
			}
		}

		protected void AddDiamonds()
		{
            this.Log("AddDiamonds " + quantity);
            EventBus.Instance.Publish(
                new CurrenciesChannel.UpdateCurrencyQuantity<Currency.Diamonds>(
                    quantity, CurrencyUpdateSource.Shop
                )
            );
		}

        /// <summary>
        /// Token 0 is parsed as an int. Exceptions are caught, logged and returned as false, and a
        /// parsed -1 is also treated as failure. ["80","x","9.99"] gives 80 and true.
        /// </summary>
        public static bool TryParseValues(string[] skuTokens, out int quantity)
        {
            if(skuTokens == null || skuTokens.Length == 0)
            {
                quantity = -1;
                return false;
            }

            try
            {
                quantity = -1;
                
                int count = 0;
                foreach (var token in skuTokens)
                {
                    switch (count)
                    {
                        case SKU_INDEX_QUANTITY:
                            quantity = int.Parse(token);
                            break;
                        default:
                            break;
                    }
                    count++;
                }

				if (quantity != -1)
				{
					return true;
				}
				return false;
            }
            catch (Exception ex)
            {
                Logger.Warn("Could not parse DiamondProduct! " + ex.Message);
                quantity = -1;
                return false;
            }
        }

        public static bool TryParse(string sku, string[] skuTokens, out DiamondProduct product)  
        {
            if (skuTokens == null || skuTokens.Length == 0)
            {
                product = null;
                return false;
            }

            product = new DiamondProduct(sku);
            // Writes the quantity directly into the new product, which is named after the full
            // SKU; on failure null is returned.
            if (TryParseValues(skuTokens, out product.quantity))
            {
                return true;
            }
            product = null;
            return false;
        }
	}
}

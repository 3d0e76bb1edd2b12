/*
 * A magic product that publishes its quantity as a magic currency update on success or a skipped
 * flow and ignores other results. Its static TryParse builds one from the int in SKU token 0.
 */
using System;
using Jalbelio.Base;
using Jalbelio.Currencies;
using Jalbelio.Events;
using static Jalbelio.Events.StickyChannel;

namespace DRADAFEN
{
	public class MagicProduct : IAPProduct
	{
        public const int SKU_INDEX_QUANTITY = 0;
        public const int SKU_INDEX_MAGIC = 1;

		public MagicProduct(string name = "") : base(name)
		{
			currencyName = CurrencyName.Magic;
		}

		public MagicProduct(int quantity, string name = "") : base(name)
		{
			currencyName = CurrencyName.Magic;
			this.quantity = quantity;
		}
        
        public override void Consume(PurchaseResult result)
		{
			// Both success and skippedFlow credit magic; paying status is left to the package.
			switch(result)	
			{
				case PurchaseResult.success:
					AddMagic();
				break;
				case PurchaseResult.skippedFlow:
					AddMagic();
				break;
				default:
					return;
			}
		}

		protected void AddMagic()
		{
            EventBus.Instance.Publish(
                new CurrenciesChannel.UpdateCurrencyQuantity<Currency.Magic>(
                    quantity,CurrencyUpdateSource.Shop
                )
            );
		}

        /// <summary>
        /// Parses token 0 as an int. Parse exceptions are caught and logged and return false, and a
        /// parsed -1 also fails. ["100","x","2.99"] gives 100 and true; ["many"] gives false.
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
                Logger.Warn("Could not parse MagicProduct! " + ex.Message);
                quantity = -1;
                return false;
            }
        }

        public static bool TryParse(string sku, string[] skuTokens, out MagicProduct product)  
        {
            if (skuTokens == null || skuTokens.Length == 0)
            {
                product = null;
                return false;
            }

            // The product is named after the full SKU and the quantity is written straight into
            // it; null is returned on failure.
            product = new MagicProduct(sku);
            if (TryParseValues(skuTokens, out product.quantity))
            {
                return true;
            }
            product = null;
            return false;
        }
	}
}

/*
 * A coin product that credits its quantity as coins through the event bus when a purchase succeeds
 * or its flow is skipped. On a real success it also moves a non-paying user to regular. Its static
 * TryParse builds one from SKU tokens, taking the quantity from token 0.
 */
using System;
using Jalbelio.Base;
using Jalbelio.Currencies;
using Jalbelio.Events;
using UnityEngine;
using AlraVex;
using static Jalbelio.Events.StickyChannel;

namespace DRADAFEN
{
	public class CoinProduct : IAPProduct
	{
        public const int SKU_INDEX_QUANTITY = 0;
        public const int SKU_INDEX_COINS = 1;

		/// <summary>
		/// Filled on first use by the UserManager provider event handler, then reused.
		/// </summary>
		UserManager userManager;

		public CoinProduct(string name = "") : base(name)
		{
			currencyName = CurrencyName.Coins;
		}

		public CoinProduct(int quantity, string name = "") : base(name)
		{
			currencyName = CurrencyName.Coins;
			this.quantity = quantity;
		}

        public override void Consume(PurchaseResult result)
		{
			// Only success and skippedFlow credit coins, and only success touches paying status,
			// so a skipped flow grants coins without changing it. Any other result does nothing.
			switch(result)	
			{
				case PurchaseResult.success:
					AddCoins();
                    UpdatePlayerStatus();
					break;
				case PurchaseResult.skippedFlow:
					AddCoins();
					break;
				default:
					return;
			}
		}

		protected void AddCoins()
		{
            EventBus.Instance.Publish(
                new CurrenciesChannel.UpdateCurrencyQuantity<Currency.Coins>(quantity,CurrencyUpdateSource.Shop)
                                    );
		}

		protected void UpdatePlayerStatus()
		{
			// The null check below relies on the handler having run inside AddListener. Afterwards
			// every listener of this object is removed, so if the handler did not run, userManager
			// stays null and the error is logged.
			if (userManager == null)
			{
				EventBus.Instance.AddListener<ProviderRequestAsync<UserManager>> (this,(ev) => 
				{
                    userManager = ev.instance;
				}
				);
				EventBus.Instance.RemoveAllListeners(this);
			}
            if (userManager == null)
            {
                Debug.LogError("Coint UpdatePlayerStatus userManager == null");
                return;
            }
            // Only nonPayer is raised to regular; regular and dolphin are left as they are.
            if (userManager.GetLocalDataPayingStatus() == PayingStatus.nonPayer)
            {
                userManager.UserPayingStatus = PayingStatus.regular;
            }
		}

        /// <summary>
        /// Returns the int in token 0. A parse exception is caught, logged and returned as false,
        /// and a parsed value of -1 also counts as failure, so "-1_x_1.99" fails just like
        /// "abc_x_1.99".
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

                if (quantity == -1)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Warn("Could not parse CoinsProduct! " + ex.Message);
                quantity = -1;
                return false;
            }
        }

        public static bool TryParse(string sku, string[] skuTokens, out CoinProduct product)  
        {
            if (skuTokens == null || skuTokens.Length == 0)
            {
                product = null;
                return false;
            }

            product = new CoinProduct(sku);
            // The quantity is written straight into the new product's field, and the whole SKU
            // becomes its name. On failure the product is dropped and null is returned.
            if (TryParseValues(skuTokens, out product.quantity))
            {
                return true;
            }
            product = null;
            return false;
        }
	}
}

/*
 * A product that, once bought, starts a narrow-loss timer on the local player's board in the
 * running tournament, using its quantity as the timer amount. Consume obtains the tournament
 * manager by briefly subscribing to its provider event and throws if the handler did not run; the
 * handler itself throws if there is no board. Parsing reads the amount from SKU token 4, so only
 * SKUs with at least five tokens produce this product.
 */
using System;
using Jalbelio.Currencies;
using Jalbelio.Events;
using AlraVex;
using UnityEngine;
using static Jalbelio.Events.StickyChannel;

namespace DRADAFEN
{
	public class InGameTimeProduct : IAPProduct 
	{
        public const int SKU_INDEX_EXTRA_TIME = 3;
        public const int SKU_INDEX_EXTRA_TIME_AMOUNT = 4;

        /// <summary>
        /// Set in AtTournamentManager and never cleared, so once a manager has been received it
        /// stays true for this instance.
        /// </summary>
        protected bool AtTournamentManagerCalled = false;

		public InGameTimeProduct(string name = "") : base(name)
		{
			currencyName = CurrencyName.InGameTime;
		}

        public override void Consume(PurchaseResult purchaseResult)
        {
            // success, skippedFlow and any other result go on; only these three stop here.
            if (purchaseResult == PurchaseResult.failed || purchaseResult == PurchaseResult.canceled
                || purchaseResult == PurchaseResult.notValid)
            {
                return;
            }

            // Subscribing and immediately unsubscribing only delivers the manager if the handler
            // is invoked inside AddListener; otherwise the flag check below throws.
            EventBus.Instance.AddListener<ProviderRequestAsync<BaseTournamentManager>> (this,AtTournamentManager);
            EventBus.Instance.RemoveListener<ProviderRequestAsync<BaseTournamentManager>> (this,AtTournamentManager);

			if (!AtTournamentManagerCalled)
			{
				throw new UnityException ("InGameTimeProduct did not received a TournamentManager");
			}
        }

		public void AtTournamentManager(ProviderRequestAsync<BaseTournamentManager> ev)
		{
			AtTournamentManagerCalled = true;

			Player player = ((TournamentManager)(ev.instance)).GetLocalPlayer();

            // Without a local player or board nothing is published, and the exception propagates
            // out through Consume.
            if (player != null && player.gameData.board != null)
            {
                player.gameData.board.myBus.Publish(new BoardChannel.StartNarrowLossTimer(quantity));
            }
			else
			{
				throw new UnityException("InGameTimeProduct cannot consume, no tournament started?");
			}
		}

        public int GetExtraTimeAmount()
        {
            return quantity;
        }

        #region PARSING
        /// <summary>
        /// Token 3 is passed over and token 4 holds the amount. ["100","x","2.99","y","30"] gives
        /// 30, while a three-token SKU leaves -1 and returns false.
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
                        case SKU_INDEX_EXTRA_TIME:
                            break;
                        case SKU_INDEX_EXTRA_TIME_AMOUNT:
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
                Logger.Warn("Could not parse as InGameTimeProduct! " + ex.Message);
                quantity = -1;
                return false;
            }
        }

        public static bool TryParse(string sku, string[] skuTokens, out InGameTimeProduct product)  
        {
            if (skuTokens == null || skuTokens.Length == 0)
            {
                product = null;
                return false;
            }

            // The product is named after the whole SKU; on failure null is returned.
            product = new InGameTimeProduct(sku);
            if (TryParseValues(skuTokens, out product.quantity))
            {
                return true;
            }
            product = null;
            return false;
        }
        #endregion PARSING
	}
}

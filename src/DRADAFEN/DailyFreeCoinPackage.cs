/*
 * A free coin package, kept out of the store, whose amount comes from the CoinManager's daily
 * cooldown. The cooldown arrives through a provider event registered in the constructor. On
 * Consume the package rebuilds its single product from the cooldown's current quantity, credits it
 * and records the claim.
 */
using System.Collections.Generic;
using Jalbelio.Currencies;
using DRADAFEN;
using Jalbelio.Currencies.Rewards;
using UnityEngine;
using Jalbelio.Diamonds;
using Jalbelio.Coins;
using Jalbelio.Events;
using static Jalbelio.Events.StickyChannel;

namespace DRADAFEN
{
	public class DailyFreeCoinPackage : CoinPackage
	{
		protected FreeCoinsCooldown daily;

		protected CoinProduct product;

		public DailyFreeCoinPackage(string sku, PayingStatus target, List<ShopType> list)
			: base(sku, target, OfferType.none, list, true)
		{
			isStorePackage = false;
			EventBus.Instance.AddListener<ProviderRequestAsync<CoinManager>>(this, AtDailyFreeProvider);
		}

		/// <summary>
		/// Always valid, unlike the diamond and magic variants, which check the cooldown.
		/// </summary>
		public override bool IsValid()
		{
			return true;
		}

		/// <summary>
		/// Replaces whatever ParseSku built, so the credited amount follows the cooldown at claim
		/// time.
		/// </summary>
		protected void RefreshProduct()
		{
			product = new CoinProduct(daily.GetQuantity(), "free");
			products = new List<IAPProduct>();
			products.Add(product);
		}
		
		public override void Consume(PurchaseResult purchaseResult)
		{
			if (daily == null)
			{
				Debug.LogError("DailyFreeMagicPackage cannot be used because missing FreeMagicCooldown");
			}
			else
			{
				RefreshProduct();
				Logger.Info("Got free " + product.GetQuantity() + " coins");
				base.Consume(purchaseResult);
				daily.AtClaim(this);
			}
		}

		void AtDailyFreeProvider(ProviderRequestAsync<CoinManager> e)
		{
			daily = e.instance.GetDailyCooldown();
		}
	}
}

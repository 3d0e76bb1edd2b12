/*
 * A free magic package, kept out of the store and gated by the MagicManager's daily cooldown.
 * Unlike the diamond variant it ignores parsed products: when the provider event delivers the
 * cooldown, its handler replaces the product list with one MagicProduct sized by the cooldown's
 * quantity. Consume then credits that product and records the claim.
 */
using System.Collections.Generic;
using Jalbelio.Currencies;
using DRADAFEN;
using Jalbelio.Currencies.Rewards;
using UnityEngine;
using AlraVex;
using Jalbelio.Events;
using static Jalbelio.Events.StickyChannel;

namespace DRADAFEN
{
	public class DailyFreeMagicPackage : MagicPackage, IFreePackage
	{
		protected FreeMagicCooldown daily;

		protected MagicProduct product;

		public DailyFreeMagicPackage(string sku, PayingStatus target, List<ShopType> list)
			: base(sku, target, OfferType.none, list, true)
		{
			isStorePackage = false;
			EventBus.Instance.AddListener<ProviderRequestAsync<MagicManager>>(this, AtDailyFreeProvider);
		}

		public override bool IsValid()
		{
			return daily != null && daily.CanBeClaimed();
		}
		
		public override void Consume(PurchaseResult purchaseResult)
		{
			// product is set only in AtDailyFreeProvider, so this line needs the provider event to
			// have fired first.
			Logger.Info("Got free " + product.GetQuantity() + " magic");
			base.Consume(purchaseResult);
			if (daily == null)
			{
				Debug.LogError("DailyFreeMagicPackage cannot be used because missing FreeMagicCooldown");
			}
			else
			{
				daily.AtClaim(this);
			}
		}

        void AtDailyFreeProvider(ProviderRequestAsync<MagicManager> ev)
		{
			daily = ev.instance.GetDailyCooldown();

			// The quantity is read once here, when the cooldown arrives, not at claim time as in
			// the coin variant.
			product = new MagicProduct(daily.GetQuantity(), "free");
			products = new List<IAPProduct>();
			products.Add(product);
		}

		public IFreePackageType GetFreeType()
		{
			return IFreePackageType.DailyFree;
		}

		public void ProductWasViewedInShop(ShopType type)
		{

		}

		string IFreePackage.GetSku()
		{
			return GetSku();
		}

		IAPProduct IFreePackage.GetFirstProduct()
		{
			return GetFirstProduct();
		}
	}
}

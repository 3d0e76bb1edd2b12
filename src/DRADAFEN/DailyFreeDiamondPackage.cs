/*
 * A free diamond package, kept out of the store, whose product is parsed from its SKU and whose
 * claim is gated by the DiamondsManager's daily cooldown. The cooldown arrives through a provider
 * event registered in the constructor. IsValid stays false until that cooldown exists and can be
 * claimed, and Consume credits the diamonds and then records the claim.
 */
using System.Collections.Generic;
using Jalbelio.Currencies;
using DRADAFEN;
using Jalbelio.Currencies.Rewards;
using UnityEngine;
using Jalbelio.Diamonds;
using Jalbelio.Events;
using static Jalbelio.Events.StickyChannel;

namespace DRADAFEN
{
	public class DailyFreeDiamondPackage : DiamondPackage, IFreePackage
	{
		protected FreeDiamondsCooldown daily;

		protected DiamondProduct product;

		public DailyFreeDiamondPackage(string sku, PayingStatus target, List<ShopType> list)
			: base(sku, target, OfferType.none, list, true)
		{
			isStorePackage = false;
			// Takes the product ParseSku built from the SKU; it is null if the SKU yielded no
			// DiamondProduct.
			product = GetProduct<DiamondProduct>();
			EventBus.Instance.AddListener<ProviderRequestAsync<DiamondsManager>>(this, AtDailyFreeProvider);
		}

		public override bool IsValid()
		{
			return daily != null && daily.CanBeClaimed();
		}

		public override void Consume(PurchaseResult purchaseResult)
		{
			Logger.Info("Got free " + product.GetQuantity() + " diamonds");
			// Crediting happens before the cooldown check, so diamonds are added even when the
			// cooldown is missing; only the claim is skipped.
			base.Consume(purchaseResult);
			if (daily == null)
			{
				Debug.LogError("DailyFreeDiamondPackage cannot be used because missing FreeDiamondsCooldown");
			}
			else
			{
				daily.AtClaim(this);
			}
		}

		void AtDailyFreeProvider(ProviderRequestAsync<DiamondsManager> ev)
		{
			daily = ev.instance.GetDailyCooldown();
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

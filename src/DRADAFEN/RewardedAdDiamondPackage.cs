/*
 * A free diamond package earned by watching a rewarded ad. Its constructor fetches the rewarded-ad
 * module and subscribes to the ad provider and to ad-end events. IsValid requires a claimable
 * cooldown, cross-promo interstitials for the rewarded shop zone and an available ad. WatchAd
 * starts the ad, and AtWatchEnd turns the outcome into a Consume call plus a PurchaseEnd event.
 */
using System.Collections.Generic;
using AlraVex;
using UnityEngine;
using Jalbelio.Currencies.Rewards;
using static Jalbelio.Events.StickyChannel;
using MHAds.Module;
using Jalbelio.Events;
using CrossPromo;
using static CrossPromo.MHxPromo;
using Jalbelio.AdsFree;

namespace DRADAFEN
{
	public class RewardedAdDiamondPackage : DiamondPackage, IFreePackage, IRewardedAdPackage
    {
        protected DiamondProduct product;

        private IRewardedAdProvider adsProvider;

        private RewardedAdMHModule rewardedAdModuleInstance;

		public RewardedAdDiamondPackage(string sku, PayingStatus target, List<ShopType> list)
			: base(sku, target, OfferType.none, list, true)
		{
			isStorePackage = false;
			rewardedAdModuleInstance = GetMHModule<RewardedAdMHModule>();
			EventBus.Instance.AddListener<ProviderRequestAsync<IRewardedAdProvider>>(this, AtRewardedAdProvider);
			EventBus.Instance.AddListener<RewardedAdChannel.WatchEnd>(this, AtWatchEnd);
		}

        public override bool IsValid ()
		{
			// True when there is no cooldown object or it cannot be claimed yet; either case hides
			// the package.
			bool hasCooldown = rewardedAdModuleInstance.cooldown == null || !rewardedAdModuleInstance.cooldown.CanBeClaimed(); 
			
			bool hasInterstitials = MHCrossPromo.GetInstance().HasAnyValidInterstitials(PlacementZone.REWARDED_IN_SHOP);

			var hasAd = adsProvider != null && adsProvider.HasAd();
			
			if(!hasCooldown && hasInterstitials && hasAd)
			{
				this.Log("AdsFree is  valid ");

                return true;
			}

			// Each failing condition is logged separately before false is returned.
			if(hasCooldown) 
				this.Log("Hide AdsFree package because has cooldown " + rewardedAdModuleInstance.cooldown);
			
			if(!hasInterstitials) 
				this.Log("Hide AdsFree package because xpromo invalid ");
			
			if(!hasAd) 
				this.Log("Hide AdsFree package because NO ad ");
			
			this.Log("AdsFree is not valid anymore");
            return false;
		}

		public override void Consume (PurchaseResult purchaseResult)
		{
			// Also runs for failed results, so the cooldown claim below is recorded whether or not
			// the ad was completed; DiamondProduct adds nothing on failed.
			base.Consume(purchaseResult);
			rewardedAdModuleInstance.cooldown.AtClaim(this);

			this.Log("Ads free cooldown increased " + rewardedAdModuleInstance.cooldown);
		}

		void AtRewardedAdProvider(ProviderRequestAsync<IRewardedAdProvider> ev)
		{
			adsProvider = ev.instance;
		}

        public IFreePackageType GetFreeType()
        {
            return IFreePackageType.AdsReward;
        }

		public void ProductWasViewedInShop(ShopType type)
		{
			EventBus.Instance.Publish (new RewardedAdChannel.WatchButtonVisible(type, this));
		}

		public void WatchAd()
		{
			// adsProvider is null until the provider event fires, and IsValid returns false in
			// that case.
			adsProvider.WatchAd();
		}

		protected void AtWatchEnd(RewardedAdChannel.WatchEnd ev)
		{
			// A completed ad maps to skippedFlow, which credits the diamonds. Because it is not
			// success, paying status is left unchanged.
			if(ev.result)
			{
				Consume (PurchaseResult.skippedFlow);
				EventBus.Instance.Publish(new IAPChannel.PurchaseEnd(this, PurchaseResult.skippedFlow));
			}
			else
			{
				Consume (PurchaseResult.failed);
				EventBus.Instance.Publish(new IAPChannel.PurchaseEnd(this, PurchaseResult.failed));
			}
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

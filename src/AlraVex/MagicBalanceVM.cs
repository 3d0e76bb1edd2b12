/*
 * Binds the animated balance display to the magic currency. It reads the balance from the
 * MagicManager instance delivered through the provider event, and it refreshes when the magic
 * quantity changes. Pack-received events record where the animation starts and whether the magic
 * came from the daily free or a conversion. When the animation ends, those flags decide what is
 * published.
 */
using UnityEngine;
using DG.Tweening;
using DRADAFEN;
using Jalbelio.Currencies;
using static Jalbelio.Currencies.CurrenciesChannel;
using Jalbelio.Events;
using static Jalbelio.Events.StickyChannel;
using CrossPromo;

namespace AlraVex
{
	public class MagicBalanceVM : BaseCurrencyBalanceVM
	{
		private MagicManager magicManager;

		protected override void AttachListenersAndGetAmount()
		{
			// Register to Magic module
			EventBus.Instance.AddListener<ProviderRequestAsync<MagicManager>>(this, (ProviderRequestAsync<MagicManager> ev) =>
			{
				magicManager = ev.instance;
			});

			// Relies on the provider listener above having already stored a manager instance by
			// this point.
			currentAmount = magicManager.GetAvailableMagic();

			// Add magic event listener
			EventBus.Instance.AddListener<UpdateCurrencyQuantity<Currency.Magic>>(this, AtMagicQuantityUpdate);

			// Add purchase magic listener
			EventBus.Instance.AddListener<ShopChannel.CurrencyPackReceived<Currency.Magic>>(this, AtMagicPackReceived);

			// Optional visual test
			if (fakePurchaseTest && Debug.isDebugBuild)
			{
				startPosition = Vector3.zero;
				isFromDailyFree = false;
				// This calls the local handler directly instead of publishing, so the manager's
				// balance is not changed by it.
				AtMagicQuantityUpdate(new UpdateCurrencyQuantity<Currency.Magic>(200, CurrencyUpdateSource.Debug));
			}
		}

		protected void AtMagicPackReceived(ShopChannel.CurrencyPackReceived<Currency.Magic> e)
		{
			startPosition = e.packPosition;
			isFromDailyFree = e.withDailyFree;
			isFromConversion = e.fromConversion;
		}

		protected void AtMagicQuantityUpdate(UpdateCurrencyQuantity<Currency.Magic> updateEv)
		{
			// Updates during a purchase are ignored here; AtPurchaseEnd in the base class re-syncs
			// once the purchase is over.
			if (purchaseInprogress)
			{
				return;
			}

			UpdateTheCurrencyUI();
		}

		protected override void UpdateTheCurrencyUI()
		{
			// compare with what's currently displayed
			int currentMagic = int.Parse(amount.text);
			int difference = magicManager.GetAvailableMagic() - currentMagic;

			// is it a difference?
			if (difference == 0)
			{
				return;
			}
			// no need to do anything here
			else if (difference > 0)
			{
				// add magic
				StartCoroutine(AddToQuantityText(difference, fakePurchaseTest ? 200 : (magicManager.GetAvailableMagic())));
			}
			else
			{
				// remove magic - set to fill amount from magic model
				amount.text = magicManager.GetAvailableMagic().ToString();
			}
		}

		protected override void AnimationForIconsFinished()
		{
			// any cross promo
			if (isFromDailyFree && MHCrossPromo.GetInstance().HasAnyValidInterstitials(MHxPromo.PlacementZone.INTERSTITIAL_AFTER_MAGIC_FREE))
			{
				MHCrossPromo.GetInstance().ShowAnyInterstitialType(MHxPromo.PlacementZone.INTERSTITIAL_AFTER_MAGIC_FREE);
			}

			if (isFromDailyFree || isFromConversion)
			{
				// Publishes false for daily free or conversion sources and true for every other
				// source.
				EventBus.Instance.Publish<ShopChannel.CurrencyAnimationFinished<Currency.Magic>>(new ShopChannel.CurrencyAnimationFinished<Currency.Magic>(false));
			}
			else
			{
				EventBus.Instance.Publish<ShopChannel.CurrencyAnimationFinished<Currency.Magic>>(new ShopChannel.CurrencyAnimationFinished<Currency.Magic>(true));
			}

			// reset initial flag
			isFromDailyFree = false;
			isFromConversion = false;

			// fake purchase test - repeat
			if (fakePurchaseTest && Debug.isDebugBuild)
			{
				AtMagicQuantityUpdate(new UpdateCurrencyQuantity<Currency.Magic>(200, CurrencyUpdateSource.Debug));
			}
		}

		private void OnDestroy()
		{
			RemoveListeners();
		}
	}
}

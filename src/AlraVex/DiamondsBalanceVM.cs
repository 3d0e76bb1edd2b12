using Jalbelio.Currencies;
using static Jalbelio.Currencies.CurrenciesChannel;
using Jalbelio.Diamonds;
using Jalbelio.Events;
using static Jalbelio.Events.StickyChannel;

namespace AlraVex
{
	/// <summary>
	/// Diamonds balance label beside the magic one in the shops that sell diamonds, as
	/// MagicBalanceVM is for magic: a grant counts up, then the shop hears that the animation
	/// finished.
	/// </summary>
	public class DiamondsBalanceVM : BaseCurrencyBalanceVM
	{
		private DiamondsManager diamondsManager;

		protected override void AttachListenersAndGetAmount()
		{
			EventBus.Instance.AddListener<ProviderRequestAsync<DiamondsManager>>(this, (ProviderRequestAsync<DiamondsManager> ev) =>
			{
				diamondsManager = ev.instance;
			});
			currentAmount = diamondsManager.GetAvailable();

			EventBus.Instance.AddListener<UpdateCurrencyQuantity<Currency.Diamonds>>(this, AtDiamondsQuantityUpdate);
			EventBus.Instance.AddListener<ShopChannel.CurrencyPackReceived<Currency.Diamonds>>(this, AtDiamondsPackReceived);
		}

		protected void AtDiamondsPackReceived(ShopChannel.CurrencyPackReceived<Currency.Diamonds> e)
		{
			startPosition = e.packPosition;
			isFromDailyFree = e.withDailyFree;
			isFromConversion = e.fromConversion;
		}

		protected void AtDiamondsQuantityUpdate(UpdateCurrencyQuantity<Currency.Diamonds> updateEv)
		{
			// During a purchase the refresh waits; AtPurchaseEnd runs it once the purchase ends.
			if (!purchaseInprogress)
			{
				UpdateTheCurrencyUI();
			}
		}

		protected override void UpdateTheCurrencyUI()
		{
			int difference = diamondsManager.GetAvailable() - int.Parse(amount.text);
			if (difference > 0)
			{
				StartCoroutine(AddToQuantityText(difference, diamondsManager.GetAvailable()));
			}
			else if (difference < 0)
			{
				amount.text = diamondsManager.GetAvailable().ToString();
			}
		}

		protected override void AnimationForIconsFinished()
		{
			// The shop stays open after a daily free or a conversion grant, as for magic.
			EventBus.Instance.Publish(new ShopChannel.CurrencyAnimationFinished<Currency.Diamonds>(!isFromDailyFree && !isFromConversion));
			isFromDailyFree = false;
			isFromConversion = false;
		}

		private void OnDestroy()
		{
			RemoveListeners();
		}
	}
}

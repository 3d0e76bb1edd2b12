/*
 * Builds and runs a shop modal on top of the modal system's event callbacks, wiring its parts
 * together through the EventBus. When the modal attaches, it stores the view model and sets the
 * ribbon title. Once the in animation ends, it subscribes to currency animation results and starts
 * a coroutine. That coroutine asks subclasses for a model, attaches the shop's prefab slots one
 * frame apart, announces the opened shop and starts listening for purchases. Closing goes through
 * FinishModal, sometimes after a cross-promo interstitial, which drops every listener before
 * publishing the finished shop and ending the modal.
 */
using UnityEngine;
using System.Collections;
using Jalbelio.Base;
using Jalbelio.CacerToolkit.InAppsCommon;
using Jalbelio.Events;
using Jalbelio.Modals;
using DRADAFEN;
using UnityEngine.UI;
using Jalbelio.Currencies;
using Jalbelio.Currencies.Converters;
using Jalbelio.Coins;
using AlraVex;
using CrossPromo;

public class ShopModal : MHBehaviour, IModalEventListener
{
	[HideInInspector]
	public ModalViewModel myModalView;
	public ShopType shopType;
	public string titlei18nKey = "GET_MAGIC";
	public bool hasInfoBubble = true;
	/// <summary>
	/// Set by AtPurchaseEnd and read when the close button is touched, both to skip the
	/// interstitial and as the result reported by FinishModal.
	/// </summary>
	protected bool purchased = false;

	public bool hasConversionSlider = false;
	/// <summary>
	/// Null until the slider prefab's attach callback runs, so the close handler checks it before
	/// stopping animations.
	/// </summary>
	protected GameObject conversionSlider;

	/// <summary>
	/// The base InitShopModel leaves this null. It is only set if a subclass assigns it, and it is
	/// handed to the info bubble and both shop events.
	/// </summary>
	protected ShopModel model;

	#region Events

	public virtual void AtModalAttach (ModalChannel.AtModalAttach e)
	{
		myModalView = e.modalViewModel;

		EventBus.Instance.AddListener<GameChannel.TheGameHasFinished> (this, AtTheGameHasFinished);
		myModalView.ShowCloseButton ();

		Transform shopRibbonTransform = transform.Find ("TitleRibbon/RibbonText");
		if (shopRibbonTransform != null) {
			shopRibbonTransform.GetComponent<Text> ().text = Language.Get (titlei18nKey);
		}
	}

	public void AtModalShow (ModalChannel.AtModalShow e)
	{
	}

	/// <summary>
	/// Started from AtModalInAnimationFinished. The yields spread the prefab attachments over
	/// separate frames.
	/// </summary>
	IEnumerator ShowModal ()
	{
		// This must run before the info bubble callback and the ShopModalOpened event, because
		// both read the model.
		InitShopModel ();

		yield return null;
		if (hasInfoBubble) {
			EventBus.Instance.Publish<SlotChannel.AttachPrefab> (new SlotChannel.AttachPrefab ("ShopModals", "InfoBubble", "slot_info_bubble", delegate (GameObject go) {
				InfoBubbleClickHandler btn = go.GetComponentInChildren<InfoBubbleClickHandler> ();
				if (btn != null) {
					btn.SetParentShop (model);
				}
			}, this.gameObject));
		}
		
		yield return null;
		//Add Magic balance
		EventBus.Instance.Publish<SlotChannel.AttachPrefab> (new SlotChannel.AttachPrefab ("MagicBalance", "MagicBalancePrefab", "slot_magic_balance", delegate (GameObject go) {
			CoinsBalanceVM magicVM = go.GetComponent<CoinsBalanceVM> ();
			if (magicVM != null) {
				magicVM.ChangeState (false);
				magicVM.forceNoTimer = true;
			}
			if (hasConversionSlider) {
				BaseCurrencyBalanceVM baseBalanceVM = go.GetComponentInChildren<BaseCurrencyBalanceVM> ();
				if (baseBalanceVM != null) {
					baseBalanceVM.SetDescriptionTextVisibility (true);
				}
			}
		}, this.gameObject));

		//Add list of currency packs
		if (shopType != ShopType.welcomeShop) {
			yield return null;
			EventBus.Instance.Publish<SlotChannel.AttachPrefab> (new SlotChannel.AttachPrefab ("ShopModals", "ShopProductsListViewPrefab", "slot_shop_products_list"));
		}

		//Add conversion slider
		if (this.hasConversionSlider) {
			EventBus.Instance.Publish<SlotChannel.AttachPrefab> (new SlotChannel.AttachPrefab ("ShopModals", "ConversionSlider", "slot_convert_slider", delegate (GameObject go) {
				conversionSlider = go;
			}, this.gameObject));
		}

		EventBus.Instance.Publish<ShopChannel.ShopModalOpened> (new ShopChannel.ShopModalOpened (model, transform.parent));
		AfterModalShowIsDone ();

		// Purchase and ad-watch listeners are added only at the end of the coroutine, so these
		// events are not handled before that point.
		EventBus.Instance.AddListener<IAPChannel.PurchaseStart> (this, AtPurchaseStart);
		EventBus.Instance.AddListener<Jalbelio.AdsFree.RewardedAdChannel.WatchStart> (this, AtWatchStart);
		EventBus.Instance.AddListener<IAPChannel.PurchaseEnd> (this, AtPurchaseEnd);
	}

	protected virtual void InitShopModel ()
	{
	}

	protected virtual void AfterModalShowIsDone ()
	{
		myModalView.ShowCloseButton ();
	}

	public void AtModalClickOverlay (ModalChannel.AtModalClickOverlay e)
	{
	}

	/// <summary>
	/// Interstitials are only offered when nothing was bought and the shop is not narrowLoss. An
	/// interstitial is shown only when one is valid for the shop-closed zone; in every other case
	/// the modal finishes at once.
	/// </summary>
	public void AtModalClickClose (ModalChannel.AtModalTouchClose e)
	{
		if (!purchased) {
			if (shopType != ShopType.narrowLoss) {
				if (MHCrossPromo.GetInstance ().HasAnyValidInterstitials (MHxPromo.PlacementZone.INTERSTITIAL_AFTER_SHOP_CLOSED)) {
					if (hasConversionSlider && conversionSlider != null) {
						conversionSlider.GetComponentInChildren<ConversionSliderVM> ().StopAnimations ();
					}
					// The delegate reads the purchased field when XPromoClosed arrives, not at the
					// time of the touch.
					EventBus.Instance.AddListener<Jalbelio.Events.XPromoChannel.XPromoClosed> (this, delegate {
						FinishModal (purchased);
					});
					MHCrossPromo.GetInstance ().ShowAnyInterstitialType (MHxPromo.PlacementZone.INTERSTITIAL_AFTER_SHOP_CLOSED);
				} else {
					FinishModal (purchased);
				}
			} else {
				FinishModal (purchased);
			}
		} else {
			FinishModal (purchased);
		}
	}

	public void AtModalHide (ModalChannel.AtModalHide e)
	{
		myModalView.HideCloseButton ();
	}

	public void AtModalDetach (ModalChannel.AtModalDetach e)
	{
		EventBus.Instance.RemoveAllListeners (this);
	}

	public void AtTheGameHasFinished (GameChannel.TheGameHasFinished e)
	{
	}

	private void AtPurchaseEnd (IAPChannel.PurchaseEnd e)
	{
		// Both ok and notValid count as a purchase. Any other result keeps purchased false and
		// brings back the close button that AtPurchaseStart hid.
		if (e != null && (PurchaseResult.ok == e.result) || (PurchaseResult.notValid == e.result)) {
			purchased = true;
		} else {
			purchased = false;
			myModalView.ShowCloseButton ();
		}
	}

	private void AtMagicAnimationFinished (ShopChannel.CurrencyAnimationFinished<Currency.Magic> e)
	{
		if (e.closeModal) {
			FinishModal (true);
		} else {
			myModalView.ShowCloseButton ();
		}
	}
	
	private void AtCoinsAnimationFinished (ShopChannel.CurrencyAnimationFinished<Currency.Coins> e)
	{
		if (e.closeModal) {
			FinishModal (true);
		} else {
			myModalView.ShowCloseButton ();
		}
	}

	private void AtDiamondsAnimationFinished (ShopChannel.CurrencyAnimationFinished<Currency.Diamonds> e)
	{
		// Without a conversion slider, a diamonds animation always closes the shop, whatever
		// closeModal says.
		if (e.closeModal || !hasConversionSlider) {
			FinishModal (true);
		} else {
			myModalView.ShowCloseButton ();
		}
	}

	protected void FinishModal (bool purchased)
	{
		// Removing listeners first stops any later purchase, animation or XPromoClosed event from
		// reaching this modal while it finishes, including a second FinishModal call.
		EventBus.Instance.RemoveAllListeners (this);
		try {
			EventBus.Instance.Publish<ShopChannel.ShopModalFinished> (new ShopChannel.ShopModalFinished (model, purchased));
		} catch (System.Exception ex) {
			//Something went terribly wrong.
			//Shop is closed and the point of no return was reached (modal is being faded to black).
			//This error is soon to be logged and reported but it shouldn't cause further issues.
			Debug.LogException (ex);
		}
		// This runs in its own try block, so an exception from a ShopModalFinished listener does
		// not keep the modal from being finished.
		try {
			myModalView.Finish ();
		} catch (System.Exception ex) {
			//Failed to close the ShopModal before fading to black.
			//This means that the point of no return was NOT reached.
			//Modals stack is still not in the same state as was before ShopModal was shown.
			//There is no way around this.
			//The error is soon to be logged and reported.
			Debug.LogException (ex);
		}
	}

	public void AtModalEnter (ModalChannel.AtModalEnter e)
	{
		EventBus.Instance.RemoveAllListeners (this);
	}

	public void AtModalExit (ModalChannel.AtModalExit e)
	{
		myModalView.HideCloseButton ();
	}

	/// <summary>
	/// The currency animation listeners are added here rather than in ShowModal, so they exist
	/// before any slot is attached.
	/// </summary>
	public virtual void AtModalInAnimationFinished (ModalChannel.AtModalInAnimationFinished e)
	{
		EventBus.Instance.AddListener<ShopChannel.CurrencyAnimationFinished<Currency.Magic>> (this, AtMagicAnimationFinished);
		EventBus.Instance.AddListener<ShopChannel.CurrencyAnimationFinished<Currency.Coins>> (this, AtCoinsAnimationFinished);
		EventBus.Instance.AddListener<ShopChannel.CurrencyAnimationFinished<Currency.Diamonds>> (this, AtDiamondsAnimationFinished);

		StartCoroutine (ShowModal ());
	}

	public void AtModalOutAnimationFinished (ModalChannel.AtModalOutAnimationFinished e)
	{
	}

	#endregion

	public ShopModel GetShopModel ()
	{
		return model;
	}

	#region Interstitials

	protected void AtWatchStart (Jalbelio.AdsFree.RewardedAdChannel.WatchStart ev)
	{
		myModalView.HideCloseButton ();
	}

	#endregion

	#region IAP

	protected void AtPurchaseStart (IAPChannel.PurchaseStart e)
	{
		myModalView.HideCloseButton ();
	}

	#endregion

	/// <summary>
	/// This also clears the listeners when the object is destroyed without the modal having gone
	/// through FinishModal or detach.
	/// </summary>
	private void OnDestroy ()
	{
		EventBus.Instance.RemoveAllListeners (this);
	}
}

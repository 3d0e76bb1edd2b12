/*
 * Runs the modal that converts currency during a round. Attach shows the close button and sets the
 * localized title. When the in-animation ends, the modal listens for currency-animation-finished
 * and stop-game events. It then runs a coroutine that builds the shop model and attaches the
 * balance and slider prefabs into slots. Any of those events, or the close button, leads to
 * FinishModal. FinishModal drops every listener, closes the view and publishes a finished event
 * with the same shop model.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Jalbelio.Base;
using Jalbelio.Modals;
using Jalbelio.MHResources;
using System.Collections.Generic;
using Jalbelio.Events;
using static Jalbelio.Events.ModalChannel;
using Jalbelio.Currencies;

public class ConvertDuringRoundModal : MHBehaviour, IModalEventListener
{
	[HideInInspector] private ModalViewModel myModalView;

	/// <summary>
	/// Currency passed to the shop model, so the modal can target a currency other than the
	/// default.
	/// </summary>
	public CurrencyName overrideCurrencyName;

	private ShopModel shopModel;

	public string titlei18nKey = "GET_MAGIC";

	private void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Builds the shop model when the user manager becomes available through the sticky provider
	/// event. The model uses the user's paying status and the override currency.
	/// </summary>
	private void InitShopModel()
	{
		AlraVex.UserManager userManager = null;
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<AlraVex.UserManager>>(this, (StickyChannel.ProviderRequestAsync<AlraVex.UserManager> ev) => {
			userManager = ev.instance;

			if (userManager != null)
			{
				shopModel = new ShopModel(DRADAFEN.ShopType.convertDuringRound, DRADAFEN.OfferType.none, userManager.UserPayingStatus, overrideCurrencyName);
			}
		});
	}

	public void AtModalAttach(ModalChannel.AtModalAttach e)
	{
		myModalView = e.modalViewModel;

        myModalView.ShowCloseButton();

        // Ribbon text is optional; if the path is missing, the title stays as it is.
        Transform titleTextTr = transform.Find("TitleRibbon/RibbonText");

        if (titleTextTr != null)
        {
            titleTextTr.GetComponent<Text>().text = Language.Get(titlei18nKey);
        }
    }

	public void AtModalShow(ModalChannel.AtModalShow e)
	{
		// Sends whatever shopModel holds at show time, together with the parent transform where
		// the shop content is placed.
		EventBus.Instance.Publish<ShopChannel.ConvertDuringRoundOpened>(new ShopChannel.ConvertDuringRoundOpened(shopModel, transform.parent));
	}

	private IEnumerator ShowModal()
	{
		InitShopModel();

		// Waits one frame after requesting the user manager before the slot prefabs are attached.
		yield return null;

		EventBus.Instance.Publish(new SlotChannel.AttachPrefab("MagicBalance", "MagicBalancePrefab", "slot_magic_balance", (go) => 
		{
			Jalbelio.Coins.CoinsBalanceVM coinsBalanceVM = go.GetComponent<Jalbelio.Coins.CoinsBalanceVM>();
			if(coinsBalanceVM != null)
			{
				// Sets the coin balance shown inside this modal to its alternate state and hides
				// its timer.
				coinsBalanceVM.ChangeState(false);
				coinsBalanceVM.forceNoTimer = true;
			}

			AlraVex.BaseCurrencyBalanceVM currencyBalanceVM = go.GetComponentInChildren<AlraVex.BaseCurrencyBalanceVM>();
			if(currencyBalanceVM != null)
			{
				currencyBalanceVM.SetDescriptionTextVisibility(false);
			}
		}, gameObject, false));

		EventBus.Instance.Publish(new SlotChannel.AttachPrefab("ShopModals", "ConversionSlider", "slot_convert_slider", null, gameObject, false));

        myModalView.ShowCloseButton();
    }

	public void AtTheGameHasStopped(GameChannel.StopGame e)
	{
		FinishModal();
	}

	public void AtModalClickOverlay(ModalChannel.AtModalClickOverlay e)
    {

    }

	public void AtModalClickClose(ModalChannel.AtModalTouchClose e)
	{
		FinishModal();
	}

    public void AtModalHide(ModalChannel.AtModalHide e)
	{
        myModalView.HideCloseButton();
    }

    public void AtModalDetach(ModalChannel.AtModalDetach e)
	{
        
	}

	public void AtModalEnter(ModalChannel.AtModalEnter e)
	{

	}

	public void AtModalExit(ModalChannel.AtModalExit e)
	{
        myModalView.HideCloseButton();
    }

	public void AtModalInAnimationFinished(ModalChannel.AtModalInAnimationFinished e)
	{
		// Completing a purchase animation in any of these three currencies closes the modal.
		EventBus.Instance.AddListener<ShopChannel.CurrencyAnimationFinished<Jalbelio.Currencies.Currency.Magic>>(this, AtMagicAnimationFinished);
		EventBus.Instance.AddListener<ShopChannel.CurrencyAnimationFinished<Jalbelio.Currencies.Currency.Coins>>(this, AtCoinsAnimationFinished);
		EventBus.Instance.AddListener<ShopChannel.CurrencyAnimationFinished<Jalbelio.Currencies.Currency.Diamonds>>(this, AtDiamondsAnimationFinished);
		
		EventBus.Instance.AddListener<GameChannel.StopGame>(this, AtTheGameHasStopped);

		StartCoroutine(ShowModal());
	}

    public void AtModalOutAnimationFinished(ModalChannel.AtModalOutAnimationFinished e)
    {
        
    }

	public void Finish()
	{
		myModalView.Finish();
	}

	private void AtMagicAnimationFinished(ShopChannel.CurrencyAnimationFinished<Jalbelio.Currencies.Currency.Magic> e)
	{
		FinishModal();
	}

	private void AtCoinsAnimationFinished(ShopChannel.CurrencyAnimationFinished<Jalbelio.Currencies.Currency.Coins> e)
	{
		FinishModal();
	}

	private void AtDiamondsAnimationFinished(ShopChannel.CurrencyAnimationFinished<Jalbelio.Currencies.Currency.Diamonds> e)
	{
		FinishModal();
	}

	protected void FinishModal()
	{
		// Removes listeners first, so a second currency or stop event cannot run FinishModal
		// again.
		EventBus.Instance.RemoveAllListeners(this);

		// Each step has its own try, so a throw from the view still lets the finished event go
		// out.
		try
		{
			myModalView.Finish();
		}
		catch(System.Exception e)
		{
            Debug.LogException(e);
        }

		try
		{
			EventBus.Instance.Publish<ShopChannel.ConvertDuringRoundFinished>(new ShopChannel.ConvertDuringRoundFinished(shopModel, false));
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
		}
	}
}

/*
 * Modal that offers a single currency package after a narrow loss. When the in-animation finishes
 * it builds a narrowLoss ShopModel, announces the opened shop and places the close button, then
 * fills the bubble text with the point difference and waits for package status before enabling the
 * buy button. BuyProduct starts at most one purchase at a time, and the purchase-end handler
 * closes the modal either as purchased or not.
 */
using DG.Tweening;
using Jalbelio.Events;
using DRADAFEN;
using UnityEngine;
using UnityEngine.UI;

public class NarrowLossShopModal : ShopModal
{
    public Text bubbleText;
    public GameObject buyButton;
    public Text magicText;
    public Text timeText;
    public Text priceText;

    /// <summary>
    /// Taken from the model's first package in the status callback; null until then.
    /// </summary>
    private CurrencyPackage package;
    /// <summary>
    /// Keeps BuyProduct inert until FinishedLoading has filled in the package.
    /// </summary>
    private bool stillLoading = true;
    private bool alreadyPurchased = false;

    private void InitShop()
    {
        // Stays 0 unless the tournament manager is delivered during AddListener and has an
        // end-game result; a 0 is then logged as a warning when logging is enabled.
        int pointDifference = 0;

        EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<AlraVex.BaseTournamentManager>>(this, delegate (StickyChannel.ProviderRequestAsync<AlraVex.BaseTournamentManager> ev) {
            AlraVex.EndGameResult endGameResult = (AlraVex.EndGameResult)ev.instance.GetGameResult();
            if (endGameResult != null)
            {
                pointDifference = endGameResult.GetLossPointDifference();
            }
        });

        if (pointDifference == 0 && enabledLogging)
        {
            Logger.Warn("Opening narrow loss shop with point difference 0!");
        }

        // Now get the text and update it
        string format = "NARROW_LOSS_BUBBLE_TEXT";
        var tokenMap = new System.Collections.Generic.Dictionary<string, string>();
        tokenMap.Add("score_diff", pointDifference.ToString());
        // The score_diff token of the localized text gets the point difference, for example 2
        // after a two-point loss.
        string userText = Language.Get(format, tokenMap);

        bubbleText.text = userText;

        Button buyButtonComp = buyButton.GetComponent<Button>();
        if (buyButtonComp == null)
        {
            throw new UnityException("narrowLoss - buy button - missing Button component");
        }

        buyButtonComp.onClick.AddListener(BuyProduct);

        // AtModalInAnimationFinished calls InitShopModel just before InitShop, so model is already
        // set when this check runs.
        if (model == null)
            throw new UnityException("Narrow loss shop shown without shop model! Did you forget to override InitShopModel ?");

        // Packages are read inside the PackagesStatus callback; with none the modal throws instead
        // of showing an empty offer.
        EventBus.Instance.Publish(new IAPChannel.PackagesStatus(this, delegate {
            if (model.GetPackages().Count == 0)
                throw new UnityException("Couldn't find package for narrow loss shop!");
            package = model.GetPackages()[0];
            FinishedLoading();
        }));
    }

    private void FinishedLoading()
    {
        stillLoading = false;
        // Each label is the product amount followed by a lower-cased localized unit, from the
        // package's magic and in-game time products.
        magicText.text = package.GetProduct<MagicProduct>().GetQuantity().ToString() + " " + Language.Get("MAGIC_TEXT").ToLower();
        timeText.text = package.GetProduct<InGameTimeProduct> ().GetExtraTimeAmount ().ToString () + " " + Language.Get("END_GAME_TIMER_MINUTES").ToLower();
        // The buy button needs children named Loading and Text; Find returns null for a missing
        // one and this line then throws.
        buyButton.transform.Find("Loading").gameObject.SetActive(false);
        buyButton.GetComponent<Button>().enabled = true;
        buyButton.transform.Find("Text").gameObject.SetActive(true);
        priceText.text = package.displayPrice;
    }

    public void BuyProduct()
    {
        if (stillLoading)
            return;

        if (alreadyPurchased)
            return;
        // Set before publishing so repeated taps start only one purchase; AtPurchaseEnd clears it
        // again on a failed purchase.
        alreadyPurchased = true;
        EventBus.Instance.Publish(new IAPChannel.PurchaseStart(package));
    }

    protected override void InitShopModel()
    {
		base.InitShopModel();
		model = new ShopModel(ShopType.narrowLoss, OfferType.none, PayingStatus.any);
    }

    public override void AtModalAttach(ModalChannel.AtModalAttach e)
    {
        base.AtModalAttach(e);
    }

    public override void AtModalInAnimationFinished(ModalChannel.AtModalInAnimationFinished e)
    {
        // The model must exist before ShopModalOpened carries it and before InitShop checks it, so
        // this runs first.
        InitShopModel();
        EventBus.Instance.Publish<ShopChannel.ShopModalOpened>(new ShopChannel.ShopModalOpened(this.model, this.transform.parent));
        myModalView.MoveCloseButtonToPosition(transform.Find("CloseButtonPosition").position);
        myModalView.ShowCloseButton();
        InitShop();
        EventBus.Instance.AddListener<IAPChannel.PurchaseEnd>(this, AtPurchaseEnd);
    }

    private void AtPurchaseEnd(IAPChannel.PurchaseEnd e)
    {
		// A not-valid result on a store package also closes the modal as purchased; any other
		// result clears the purchase flag and closes it as not purchased, and unregisters the
		// model, which unregisters itself only after a completed purchase.
		if (e.package.IsStorePackage() && (e.result == PurchaseResult.success || e.result == PurchaseResult.notValid))
        {
            EventBus.Instance.RemoveAllListeners(this);
            FinishModal(true);
        }
        else
        {
            alreadyPurchased = false;
            model.RemoveListeners();
            FinishModal(false);
        }
    }
}

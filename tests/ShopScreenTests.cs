/*
 * Opens the magic shop and the convert-during-round modal through the navigation manager, taps
 * their buttons with pointer clicks, and checks rows, balances, flying icon animations and when
 * each modal closes. The constructor records every ShopModalFinished event as the shop type and
 * whether the user purchased, and several tests compare that list at the end. OpenShop sets up a
 * flow with just the shop node, passes optional arguments that pick the shop type, and runs frames
 * before returning the modal. Rows and Row find package rows by the sku at the end of their names,
 * and BillingStore pays only purchases marked with PayNextPurchase.
 */
using System.Collections.Generic;
using System.Linq;
using AlraVex;
using Billing;
using DRADAFEN;
using Jalbelio.Currencies;
using Jalbelio.Events;
using Jalbelio.MHResources;
using Jalbelio.Modals;
using Jalbelio.Navigation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static AlraVex.MHNavigationChannel;
using static CurrencyTests;
using static PackageTests;

public class ShopScreenTests : GameTest
{
	/// <summary>
	/// One entry per closed shop: its shop type, then whether the user purchased.
	/// </summary>
	readonly List<string> finished = new List<string>();

	public ShopScreenTests()
	{
		EventBus.Instance.AddListener<ShopChannel.ShopModalFinished>(this, e => finished.Add(e.shopModel.GetShopType() + " " + e.userPurchased));
	}

	internal static void Tap(Component target)
	{
		// Sends a pointer click the way the event system would, so the target's click handlers
		// run.
		ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	/// <summary>
	/// The shop screen opened as the program does, with its node, and its rows once all are built.
	/// </summary>
	static ModalViewModel OpenShop(object args = null)
	{
		var flow = new NavigationTests.TestFlow();
		flow.nodes["MagicShopScreen"] = new MagicShopNode();
		Manager.Instance.Setup(flow);
		EventBus.Instance.Publish(new NavigationChannel.Open(new MagicShopScreen(Manager.ScreenType.Modal), args));
		// Runs long enough for all rows to be built before they are read.
		Run(0.6f);
		return NavigationTests.OpenModal("MagicShopScreen").GetComponent<ModalViewModel>();
	}

	static string[] Rows(ModalViewModel shop, bool shown)
	{
		// Includes inactive rows; the second space-separated word of a row's name is its sku, and
		// shown picks the active or the hidden rows.
		return shop.GetComponentsInChildren<CurrencyPackageVM>(true).Where(r => r.gameObject.activeSelf == shown).Select(r => r.name.Split(' ')[1]).ToArray();
	}

	[Fact]
	public void TheShopsListARowPerPackageAndBuyThroughTheStore()
	{
		StartStore();
		new MagicShopManager();
		// The argument picks the shop type; the welcome shop lists a single package.
		ModalViewModel shop = OpenShop(ShopType.welcomeShop);
		Assert.Equal(new[] { "25_magic_0.99" }, Rows(shop, true));
		Tap(shop.closeButton);
		Run(0.5f);
		// With the daily free claimed, the cheapest paid row shows; while it is free, it does not.
		Provided<MagicManager>().GetDailyCooldown().SetLastClaim(DateTimeUtil.GetUnixTimestamp());
		shop = OpenShop(ShopType.zeroShop);
		// The zero shop lists the paid magic packages, cheapest first.
		Assert.Equal(new[] { "5_magic_0.99", "12_magic_1.99", "35_magic_4.99", "80_magic_9.99" }, Rows(shop, true));
		Tap(shop.closeButton);
		Run(0.5f);
		// A last claim of 0 makes the daily free package claimable again for the rest of the test.
		Provided<MagicManager>().GetDailyCooldown().SetLastClaim(0);

		shop = OpenShop();
		// The default shop mixes magic and diamond rows by price; while the free magic is
		// claimable, the free diamonds and the cheapest paid magic stay hidden.
		Assert.Equal(new[] { "1_magic_0_free", "50_diamonds_0.99", "12_magic_1.99", "35_magic_4.99", "300_diamonds_4.99", "80_magic_9.99" }, Rows(shop, true));
		Assert.Equal(new[] { "5_diamonds_0_free", "5_magic_0.99" }, Rows(shop, false));
		var row = shop.GetComponentsInChildren<CurrencyPackageVM>().Single(r => r.name.EndsWith("12_magic_1.99"));
		// The quantity text comes from the sku's leading number and the price text is the store's
		// display price.
		Assert.Equal(("12", "$1.99"), (row.quantityText.text, row.priceText.text));

		// Unpaid, the shop stays with its close button back.
		Tap(row.buyButton);
		// The close button is hidden while the purchase runs.
		Assert.False(shop.closeButton.gameObject.activeSelf);
		Run(0.1f);
		Assert.True(shop.closeButton.gameObject.activeSelf);
		// The unpaid purchase finished no shop; both entries come from the two earlier closes.
		Assert.Equal(new[] { "welcomeShop False", "zeroShop False" }, finished);

		// Paid, the balance counts up as the icons fly, then the shop closes.
		BillingStore.PayNextPurchase("local.solitaire.12_magic_1.99");
		Tap(row.buyButton);
		Run(0.4f);
		Text amount = shop.GetComponentInChildren<MagicBalanceVM>().amount;
		// Midway, the shown balance lies between the starting 5 and the final 17.
		Assert.InRange(int.Parse(amount.text), 6, 16);
		Assert.Contains(shop.GetComponentsInChildren<TweenPositionAnimator>(), icon => icon.isRunning);
		Run(3f);
		Assert.Equal("17", amount.text);
		Assert.Equal("defaultShop True", finished.Last());
		// The paid purchase closed the default shop, which Unity's == reports as null once it is
		// destroyed.
		Assert.True(shop == null);
	}

	[Fact]
	public void ConvertingDuringARoundSpendsDiamondsForMagicAndTheModalClosesOnTheAnimationOnStopOrOnClose()
	{
		StartStore();
		Start<Jalbelio.Framework.Modules.CurrencyConverterMHModule>();
		Add<Currency.Diamonds>(50);
		var flow = new NavigationTests.TestFlow();
		flow.nodes["ConvertDuringRoundScreen"] = new ConvertDuringRoundNode();
		Manager.Instance.Setup(flow);
		int closed = 0;
		EventBus.Instance.AddListener<ShopChannel.ConvertDuringRoundFinished>(this, e => closed++);
		System.Func<GameObject> open = () => {
			EventBus.Instance.Publish(new NavigationChannel.Open(new ConvertDuringRoundScreen(Manager.ScreenType.Modal)));
			Run(0.5f);
			return NavigationTests.OpenModal("ConvertDuringRoundScreen");
		};

		GameObject modal = open();
		var slider = modal.GetComponentInChildren<ConversionSliderVM>();
		// The slider runs from 10 up to the 50 diamonds held.
		Assert.Equal((10f, 50f), (slider.slider.minValue, slider.slider.maxValue));
		slider.slider.value = 30;
		// 30 diamonds give 3 magic, 10 diamonds per magic.
		Assert.Equal(("30", "3"), (slider.diamondsText.text, slider.magicText.text));
		Tap(slider.convertButton);
		// The balances change at once: 50 − 30 = 20 diamonds and 5 + 3 = 8 magic.
		Assert.Equal((20, 8), (Balance<Currency.Diamonds>(), Balance<Currency.Magic>()));
		Run(2f);
		Assert.Equal("8", modal.GetComponentInChildren<MagicBalanceVM>().amount.text);
		Run(1f);
		// The modal closes by itself after the count-up.
		Assert.True(modal == null);

		modal = open();
		// StopGame closes the modal too, as does the close button below; each of the three closes
		// publishes ConvertDuringRoundFinished.
		EventBus.Instance.Publish(new GameChannel.StopGame());
		Run(0.5f);
		Assert.True(modal == null);
		modal = open();
		Tap(modal.GetComponent<ModalViewModel>().closeButton);
		Run(0.5f);
		Assert.True(modal == null);
		Assert.Equal(3, closed);
	}

	[Fact]
	public void ABalanceCountsUpWithFlyingIconsAndDropsAtOnceAndMoveMyselfInShopFollowsItsShops()
	{
		StartStore();
		new MagicShopManager();
		// The balance prefab is instantiated outside any shop so its counting can be checked on
		// its own.
		var balance = ((GameObject)Object.Instantiate(ResourceLoader.LoadPrefab("MagicBalance", "MagicBalancePrefab"))).GetComponentInChildren<MagicBalanceVM>();
		var mover = new GameObject("Mover").AddComponent<MoveMyselfInShop>();
		// The mover joins the content of zero shops only and returns to its parent when such a
		// shop closes.
		mover.shopTypes = new[] { ShopType.zeroShop };
		Transform home = new GameObject("Home").transform;
		mover.transform.SetParent(home);
		Run(0.1f);
		// The starting magic balance is 5.
		Assert.Equal("5", balance.amount.text);

		Add<Currency.Magic>(20);
		Run(0.5f);
		// An increase counts up over time while icons fly, ending at 5 + 20 = 25.
		Assert.InRange(int.Parse(balance.amount.text), 6, 24);
		Assert.Contains(balance.GetComponentsInChildren<TweenPositionAnimator>(), icon => icon.isRunning);
		Run(1f);
		Assert.Equal("25", balance.amount.text);
		Add<Currency.Magic>(-7);
		// A decrease shows at once, with no animation: 25 − 7 = 18.
		Assert.Equal("18", balance.amount.text);

		ModalViewModel shop = OpenShop();
		// The default shop is not in shopTypes, so the mover stays at home.
		Assert.Same(home, mover.transform.parent);
		Tap(shop.closeButton);
		Run(0.5f);
		shop = OpenShop(ShopType.zeroShop);
		Assert.Same(shop.myContentGO.transform, mover.transform.parent);
		Tap(shop.closeButton);
		Run(0.5f);
		Assert.Same(home, mover.transform.parent);
	}

	[Fact]
	public void TheExtrasButtonMarksFreePackagesAndOpensTheShopThrottled()
	{
		StartStore();
		new MagicShopManager();
		var opened = new List<MHScreen>();
		EventBus.Instance.AddListener<NavigationChannel.Open>(this, e => opened.Add(e.screen));
		var button = ((GameObject)Object.Instantiate(ResourceLoader.LoadPrefab("MainMenuExtras", "ExtrasBtn"))).GetComponent<ExtrasButton>();
		Run(0.1f);
		GameObject marker = button.transform.Find("DailyFreeIcon").gameObject;
		// Shown while a free package can be claimed.
		Assert.True(marker.activeSelf);

		Tap(button);
		// Two quick taps open the shop once; after 1.1 seconds a third tap opens it again, two
		// opens in all, and the disabled button opens nothing.
		Tap(button);
		Run(1.1f);
		Tap(button);
		Assert.Equal(2, opened.Count(screen => screen is MagicShopMetaScreen));
		button.GetComponent<Button>().interactable = false;
		Tap(button);
		Assert.Equal(2, opened.Count);

		// With no magic left the welcome shop, which has no free package, is the one to open.
		Add<Currency.Magic>(-5);
		Run(5f);
		Assert.False(marker.activeSelf);
	}

	static CurrencyPackageVM Row(ModalViewModel shop, string sku)
	{
		// The leading space keeps a sku from matching the tail of a longer sku.
		return shop.GetComponentsInChildren<CurrencyPackageVM>(true).Single(r => r.name.EndsWith(" " + sku));
	}

	[Fact]
	public void ADiamondsPurchaseCountsUpAndClosesTheDefaultShopUnpaidItCreditsNothing()
	{
		StartStore();
		new MagicShopManager();
		ModalViewModel shop = OpenShop();
		Tap(Row(shop, "300_diamonds_4.99").buyButton);
		Run(0.1f);
		Assert.True(shop.closeButton.gameObject.activeSelf);
		// Unpaid, the diamonds stay at 0 and the close button comes back.
		Assert.Equal(0, Balance<Currency.Diamonds>());

		BillingStore.PayNextPurchase("local.solitaire.300_diamonds_4.99");
		Tap(Row(shop, "300_diamonds_4.99").buyButton);
		Run(0.5f);
		Text amount = shop.GetComponentInChildren<DiamondsBalanceVM>().amount;
		// Midway, the shown diamonds lie strictly between 0 and 300.
		Assert.InRange(int.Parse(amount.text), 1, 299);
		Assert.False(shop.closeButton.gameObject.activeSelf);
		Run(3f);
		Assert.Equal("300", amount.text);
		// Only the paid purchase finished the default shop, marked as purchased.
		Assert.Equal(new[] { "defaultShop True" }, finished);
		Assert.True(shop == null);

		// The free diamonds, shown once the free magic is claimed, close it as well.
		Provided<MagicManager>().GetDailyCooldown().SetLastClaim(DateTimeUtil.GetUnixTimestamp());
		shop = OpenShop();
		Tap(Row(shop, "5_diamonds_0_free").buyButton);
		Run(3.5f);
		// 300 + 5 = 305 diamonds.
		Assert.Equal(305, Balance<Currency.Diamonds>());
		Assert.True(shop == null);
	}

	[Fact]
	public void ADailyFreeClaimCountsUpOnceAndLeavesTheShopOpenWithoutItsRow()
	{
		StartStore();
		new MagicShopManager();
		ModalViewModel shop = OpenShop();
		CurrencyPackageVM free = Row(shop, "1_magic_0_free");
		Tap(free.buyButton);
		Run(0.5f);
		// The claimed free row hides, so the second tap on it credits nothing more: 5 + 1 = 6.
		Assert.False(free.gameObject.activeSelf);
		Tap(free.buyButton);
		Run(3f);
		Assert.Equal("6", shop.GetComponentInChildren<MagicBalanceVM>().amount.text);
		Assert.Equal(6, Balance<Currency.Magic>());
		Assert.True(shop.closeButton.gameObject.activeSelf);
		// A free claim finishes no shop.
		Assert.Empty(finished);
	}

	[Fact]
	public void AFreeClaimWithoutARowInTheOpenShopBringsItsCloseButtonBack()
	{
		StartStore();
		new MagicShopManager();
		ModalViewModel shop = OpenShop(ShopType.welcomeShop);
		// With no row for it in the welcome shop, the free package is bought directly through the
		// IAP channel.
		EventBus.Instance.Publish(new IAPChannel.PurchaseStart(Jalbelio.CacerToolkit.InAppsCommon.SoomlaCurrencyAssets.Instance.GetPackages().Single(p => p.GetSku() == "1_magic_0_free")));
		Run(0.5f);
		Assert.Equal(new[] { "25_magic_0.99" }, Rows(shop, true));
		Assert.True(shop.closeButton.gameObject.activeSelf);
	}

	[Fact]
	public void ANonPayerAtZeroMagicSeesTheWelcomeShopOnceThenTheZeroShop()
	{
		StartStore();
		new MagicShopManager();
		// From 5 down to 0: the first plain open becomes the welcome shop and the second the zero
		// shop, as the finished entries show.
		Add<Currency.Magic>(-5);
		Tap(OpenShop().closeButton);
		Run(0.5f);
		Tap(OpenShop().closeButton);
		Run(0.5f);
		Assert.Equal(new[] { "welcomeShop False", "zeroShop False" }, finished);
	}
}

using System.Collections.Generic;
using System.Linq;
using AlraVex;
using Billing;
using DRADAFEN;
using Jalbelio.Currencies;
using Jalbelio.Events;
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
	readonly List<string> finished = new List<string>();

	public ShopScreenTests()
	{
		EventBus.Instance.AddListener<ShopChannel.ShopModalFinished>(this, e => finished.Add(e.shopModel.GetShopType() + " " + e.userPurchased));
	}

	public static void Tap(Component target)
	{
		ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	public static T Provided<T>()
	{
		T found = default(T);
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<T>>(new object(), e => found = e.instance);
		return found;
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
		Run(0.6f);
		return NavigationTests.OpenModal("MagicShopScreen").GetComponent<ModalViewModel>();
	}

	static string[] Rows(ModalViewModel shop, bool shown)
	{
		return shop.GetComponentsInChildren<CurrencyPackageVM>(true).Where(r => r.gameObject.activeSelf == shown).Select(r => r.name.Split(' ')[1]).ToArray();
	}

	[Fact]
	public void TheShopsListARowPerPackageAndBuyThroughTheStore()
	{
		StartStore();
		new MagicShopManager();
		ModalViewModel shop = OpenShop(ShopType.welcomeShop);
		Assert.Equal(new[] { "25_magic_0.99" }, Rows(shop, true));
		Tap(shop.closeButton);
		Run(0.5f);
		Provided<MagicManager>().GetDailyCooldown().SetLastClaim(DateTimeUtil.GetUnixTimestamp());
		shop = OpenShop(ShopType.zeroShop);
		Assert.Equal(new[] { "5_magic_0.99", "12_magic_1.99", "35_magic_4.99", "80_magic_9.99" }, Rows(shop, true));
		Tap(shop.closeButton);
		Run(0.5f);
		Provided<MagicManager>().GetDailyCooldown().SetLastClaim(0);

		shop = OpenShop();
		System.IO.File.WriteAllLines("/tmp/i10/log.txt", logs);
		Assert.Equal(new[] { "magic_free", "50_diamonds_0.99", "12_magic_1.99", "35_magic_4.99", "300_diamonds_4.99", "80_magic_9.99" }, Rows(shop, true));
		Assert.Equal(new[] { "5_diamonds_0_free", "5_magic_0.99" }, Rows(shop, false));
		var row = shop.GetComponentsInChildren<CurrencyPackageVM>().Single(r => r.name.EndsWith("12_magic_1.99"));
		Assert.Equal(("12", "$1.99"), (row.quantityText.text, row.priceText.text));

		// Unpaid, the shop stays with its close button back.
		Tap(row.buyButton);
		Assert.False(shop.closeButton.gameObject.activeSelf);
		Run(0.1f);
		Assert.True(shop.closeButton.gameObject.activeSelf);
		Assert.Equal(new[] { "welcomeShop False", "zeroShop False" }, finished);

		// Paid, the balance counts up as the icons fly, then the shop closes.
		BillingStore.PayNextPurchase("local.solitaire.12_magic_1.99");
		Tap(row.buyButton);
		Run(0.4f);
		Text amount = shop.GetComponentInChildren<MagicBalanceVM>().amount;
		Assert.InRange(int.Parse(amount.text), 6, 16);
		Assert.Contains(shop.GetComponentsInChildren<TweenPositionAnimator>(), icon => icon.isRunning);
		Run(3f);
		Assert.Equal("17", amount.text);
		System.IO.File.WriteAllLines("/tmp/i10/log.txt", logs);
		Assert.Equal("defaultShop True", finished.Last());
		Assert.True(shop == null);
	}
}

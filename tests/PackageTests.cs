/*
 * Tests the currency packages built from sku strings: how each reads its quantity, price and extra
 * time, what Consume credits for each PurchaseResult, and how diamond purchases move the user's
 * paying status. It also runs purchases through the IAP event channel against BillingStore, which
 * leaves a purchase unpaid unless it was marked to be paid. StartStore starts the currency
 * modules, the tournament pass manager, the user and the IAP manager, and it is called first by
 * the tests that buy or read balances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AlraVex;
using Billing;
using DRADAFEN;
using Jalbelio.CacerToolkit.InAppsCommon;
using Jalbelio.Coins;
using Jalbelio.Currencies;
using Jalbelio.Diamonds;
using Jalbelio.Events;
using UnityEngine;
using Xunit;
using static CurrencyTests;

public class PackageTests : GameTest
{
	/// <summary>
	/// Every package here is offered in the default shop only.
	/// </summary>
	private static readonly List<ShopType> shops = new List<ShopType> { ShopType.defaultShop };

	/// <summary>
	/// The currencies, the user and the store, started as at app start.
	/// </summary>
	public static UserManager StartStore()
	{
		Start<MagicMHModule>();
		Start<DiamondsMHModule>();
		Start<CoinsMHModule>();
		new TournamentWithoutCooldownManager();
		var user = new UserManager();
		new IAPManager();
		// The user manager is returned so tests can read its paying status.
		return user;
	}

	[Fact]
	public void PackagesParseTheirSkusAndCreditTheirCurrencyForSuccessAndSkippedFlowOnly()
	{
		UserManager user = StartStore();
		// The sku reads as quantity, currency, price, then an optional time suffix with its
		// minutes: 50 magic at 1.99 plus 30 extra minutes.
		var magic = new MagicPackage("50_magic_1.99_time_30", PayingStatus.any, OfferType.none, shops);
		Assert.Equal(1.99f, magic.GetPriceSku());
		Assert.Equal(50, magic.GetProduct<MagicProduct>().GetQuantity());
		Assert.Equal(30, magic.GetProduct<InGameTimeProduct>().GetExtraTimeAmount());
		// Without the time suffix, only the magic product is made.
		Assert.Single(new MagicPackage("50_magic_1.99", PayingStatus.any, OfferType.none, shops).GetProducts());
		// A sku with no quantity in front throws.
		Assert.Throws<UnityException>(() => new CoinPackage("coins_1.99", PayingStatus.any, OfferType.none, shops));
		// A free diamonds sku yields no products.
		Assert.Empty(new DiamondPackage("diamonds_free", PayingStatus.any, OfferType.none, shops).GetProducts());

		var coins = new CoinPackage("100_coins_2.99", PayingStatus.any, OfferType.none, shops);
		var passes = new TournamentWithoutCooldownPackage("3_passes_19.99", PayingStatus.any, OfferType.none, shops);
		// The passes package reports a price of 0 despite the 19.99 in its sku.
		Assert.Equal(0f, passes.GetPriceSku());
		// Distinct drops enum members that share a value, so each result is consumed once.
		foreach (PurchaseResult result in Enum.GetValues(typeof(PurchaseResult)).Cast<PurchaseResult>().Distinct())
		{
			coins.Consume(result);
			passes.Consume(result);
		}
		// Each package was consumed for every result, yet only success and skippedFlow credit: 100
		// coins twice is 200, and 3 passes twice is 6.
		Assert.Equal(200, Balance<Currency.Coins>());
		Assert.Equal(6, Balance<Currency.TournamentWithoutCooldown>());
		Assert.Equal(PayingStatus.regular, user.UserPayingStatus);

		var statuses = new List<PayingStatus>();
		EventBus.Instance.AddListener<PlayerPropertiesChannel.PayingStatusPropertyUpdate>(this, e => statuses.Add(e.newValue));
		new DiamondPackage("600_diamonds_9.99", PayingStatus.any, OfferType.none, shops).Consume(PurchaseResult.success);
		new DiamondPackage("700_diamonds_10", PayingStatus.any, OfferType.none, shops).Consume(PurchaseResult.success);
		new DiamondPackage("50_diamonds_0.99", PayingStatus.any, OfferType.none, shops).Consume(PurchaseResult.success);
		// 600 + 700 + 50 = 1350 diamonds.
		Assert.Equal(1350, Balance<Currency.Diamonds>());
		// Over the three purchases, the status changes and is announced only once, to dolphin, and
		// the same value is kept as the local paying status.
		Assert.Equal(new[] { PayingStatus.dolphin }, statuses);
		Assert.Equal(PayingStatus.dolphin, user.GetLocalDataPayingStatus());
	}

	[Fact]
	public void SkuPricesKeepTheirDotInACommaLocale()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German formatting uses a comma as the decimal separator, so a parse that followed the
		// current culture would misread "2.99"; the prices must still come out with their dot read
		// as a decimal point.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal(2.99f, new CoinPackage("100_coins_2.99", PayingStatus.any, OfferType.none, shops).GetPriceSku());
			Assert.Equal(9.99f, new DiamondPackage("600_diamonds_9.99", PayingStatus.any, OfferType.none, shops).GetPriceSku());
			Assert.Equal(0.99f, new MagicPackage("5_magic_0.99", PayingStatus.any, OfferType.none, shops).GetPriceSku());
		}
		finally
		{
			// Restored in finally so later tests keep the original culture even when an assertion
			// fails.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void InGameTimeAddsNarrowLossMinutesToTheCurrentBoardThroughTheTournamentManager()
	{
		UserManager user = new UserManager();
		var time = new MagicPackage("5_magic_0.99_time_3", PayingStatus.any, OfferType.none, shops).GetProduct<InGameTimeProduct>();
		// With no TournamentManager yet, and below with no board, consuming the time product
		// throws.
		Assert.Throws<UnityException>(() => time.Consume(PurchaseResult.success));

		new TournamentManager();
		Assert.Throws<UnityException>(() => time.Consume(PurchaseResult.success));
		// Once a board exists, consuming the product publishes StartNarrowLossTimer on that
		// board's bus.
		var board = new SolitaireBoardModel(user.userPlayer, new ShuffleModel(1), false);
		var minutes = new List<int>();
		board.myBus.AddListener<BoardChannel.StartNarrowLossTimer>(this, e => minutes.Add(e.minutes));
		// The canceled purchase adds no time; the skippedFlow one adds the 3 minutes from the sku.
		time.Consume(PurchaseResult.canceled);
		time.Consume(PurchaseResult.skippedFlow);
		Assert.Equal(new[] { 3 }, minutes);
	}

	[Fact]
	public void PurchasesGoThroughTheBillingStoreUnpaidUnlessATestPays()
	{
		UserManager user = StartStore();
		var ends = new List<string>();
		EventBus.Instance.AddListener<IAPChannel.PurchaseEnd>(this, e => ends.Add(e.package.GetSku() + " " + e.result));
		var packages = SoomlaCurrencyAssets.Instance.GetValidPackages(ShopType.defaultShop, PayingStatus.nonPayer, OfferType.none);
		CurrencyPackage paid = packages.Single(p => p.GetSku() == "12_magic_1.99");
		CurrencyPackage free = packages.Single(p => p.GetSku() == "1_magic_0_free");
		Assert.Equal("$1.99", paid.displayPrice);
		bool loaded = false;
		// The callback has already run by the time Publish returns.
		EventBus.Instance.Publish(new IAPChannel.PackagesStatus(this, () => loaded = true));
		Assert.True(loaded);

		EventBus.Instance.Publish(new IAPChannel.PurchaseStart(paid));
		// Without PayNextPurchase the purchase ends canceled: the balance stays at the starting 5
		// and the status stays nonPayer.
		Run(0.1f);
		Assert.Equal(5, Balance<Currency.Magic>());
		Assert.Equal(PayingStatus.nonPayer, user.UserPayingStatus);
		// Marks only the next purchase of this product id, the sku behind a store prefix, as paid.
		BillingStore.PayNextPurchase("local.solitaire.12_magic_1.99");
		EventBus.Instance.Publish(new IAPChannel.PurchaseStart(paid));
		// The credit waits for frames to run, so the balance still reads 5 here; afterwards it is
		// 5 + 12 = 17.
		Assert.Equal(5, Balance<Currency.Magic>());
		Run(0.1f);
		Assert.Equal(17, Balance<Currency.Magic>());
		Assert.Equal(PayingStatus.regular, user.UserPayingStatus);

		EventBus.Instance.Publish(new IAPChannel.PurchaseStart(free));
		Run(0.1f);
		// The free package credits 1 with no payment, ends as skippedFlow, and is then neither
		// valid nor listed.
		Assert.Equal(18, Balance<Currency.Magic>());
		Assert.False(free.IsValid());
		Assert.DoesNotContain(free, SoomlaCurrencyAssets.Instance.GetValidPackages(ShopType.defaultShop, PayingStatus.nonPayer, OfferType.none));
		Assert.Equal(new[] { "12_magic_1.99 canceled", "12_magic_1.99 success", "1_magic_0_free skippedFlow" }, ends);
	}
}

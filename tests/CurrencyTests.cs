/*
 * Drives currencies entirely through the event bus. The static helpers publish get, update and
 * check requests whose callbacks write into a local that starts at -1 or false, so an unanswered
 * request reads as that default. Modules are started by hand through Start, after which balances,
 * clamping at zero, migration of an old save, daily free claims and the converter module are
 * checked against their events and logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using AlraVex;
using DRADAFEN;
using Jalbelio.CacerToolkit.InAppsCommon;
using Jalbelio.Coins;
using Jalbelio.Currencies;
using Jalbelio.Currencies.Converters;
using Jalbelio.Currencies.Rewards;
using Jalbelio.Diamonds;
using Jalbelio.Events;
using Jalbelio.Framework.Modules;
using Jalbelio.Navigation;
using UnityEngine;
using Xunit;
using static AlraVex.MHNavigationChannel;
using static Jalbelio.Currencies.CurrenciesChannel;

public class CurrencyTests : GameTest
{
	/// <summary>
	/// Runs the module's start, as the module bundle does at app start.
	/// </summary>
	public static T Start<T>() where T : MHModule
	{
		T module = MHModuleBundle.GetModule<T>();
		module.AtStartApp();
		return module;
	}

	public static int Balance<T>() where T : Currency
	{
		// Left at -1 when no listener calls back, a value these tests never see as a balance since
		// balances stay at zero or above.
		int quantity = -1;
		EventBus.Instance.Publish(new GetAvailableCurrency<T>(q => quantity = q));
		return quantity;
	}

	public static int Add<T>(int delta) where T : Currency
	{
		int quantity = -1;
		EventBus.Instance.Publish(new UpdateCurrencyQuantity<T>(delta, CurrencyUpdateSource.Debug, q => quantity = q));
		return quantity;
	}

	public static bool Has<T>(int amount = 1) where T : Currency
	{
		bool has = false;
		EventBus.Instance.Publish(new CheckAvailableCurrency<T>(amount, h => has = h));
		return has;
	}

	[Fact]
	public void MagicStartsAtTheModuleQuantityStaysAtZeroOrAboveAndOpensTheShopWhenEmpty()
	{
		Start<MagicMHModule>();
		var updates = new List<string>();
		EventBus.Instance.AddListener<CurrencyQuantityHasBeenUpdated<Currency.Magic>>(this, e => updates.Add(e.oldValue + ">" + e.newValue + " " + e.source));
		MHScreen opened = null;
		EventBus.Instance.AddListener<NavigationChannel.Open>(this, e => opened = e.screen);

		// Magic starts at 5 from the module. Adding 3 gives 8, and taking 20 stops at 0 rather
		// than -12, after which the check fails and opens the magic shop screen.
		Assert.Equal(5, Balance<Currency.Magic>());
		Assert.True(Has<Currency.Magic>());
		Assert.Null(opened);
		Assert.Equal(8, Add<Currency.Magic>(3));
		Assert.Equal(0, Add<Currency.Magic>(-20));
		int byName = -1;
		EventBus.Instance.Publish(new GetAvailableCurrencyByName(CurrencyName.Magic, q => byName = q));
		Assert.Equal(0, byName);
		Assert.False(Has<Currency.Magic>());
		Assert.IsType<MagicShopMetaScreen>(opened);
		// The starting grant is reported as an update from 0 with source StartingAmount.
		Assert.Equal(new[] { "0>5 StartingAmount", "5>8 Debug", "8>0 Debug" }, updates);
	}

	[Fact]
	public void AnOldMagicSaveFileIsMovedIntoPrefsOnce()
	{
		// BinaryFormatter is switched on for this process so an old-style save holding the int 7
		// can be written where the module reads it.
		AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
		string path = StoragePath.persistentDataPath + "/magicHelper";
		try
		{
#pragma warning disable SYSLIB0011
			using (var file = File.Create(path)) new BinaryFormatter().Serialize(file, 7);
			Start<MagicMHModule>();
			// Start moves the 7 into prefs and deletes the file. A later file holding 9 is left in
			// place by a new MagicManager, and the balance stays 7.
			Assert.False(File.Exists(path));
			Assert.Equal(7, Balance<Currency.Magic>());

			using (var file = File.Create(path)) new BinaryFormatter().Serialize(file, 9);
#pragma warning restore SYSLIB0011
			new MagicManager();
			Assert.True(File.Exists(path));
			Assert.Equal(7, Balance<Currency.Magic>());
		}
		finally
		{
			File.Delete(path);
		}
	}

	[Fact]
	public void CoinsDiamondsAndPassesAnswerTheSameEvents()
	{
		Start<CoinsMHModule>();
		Start<DiamondsMHModule>();
		var passes = new TournamentWithoutCooldownManager();

		Assert.Equal(30, Add<Currency.Coins>(30));
		Assert.Equal(15, Add<Currency.Diamonds>(15));
		// 15 diamonds cover the module's cooldown quantity but not 16. Passes stay unavailable
		// until 2 are added, and taking 3 leaves 0.
		Assert.True(Has<Currency.Diamonds>(MHModuleBundle.GetModule<DiamondsMHModule>().cooldownQuantity.AsInt));
		Assert.False(Has<Currency.Diamonds>(16));
		Assert.False(passes.CheckAvailableFreeTournaments());
		Assert.Equal(2, Add<Currency.TournamentWithoutCooldown>(2));
		Assert.Equal(2, passes.GetAvailableFreeTournaments());
		Assert.Equal(0, Add<Currency.TournamentWithoutCooldown>(-3));
		var answers = new List<int>();
		// Lookups by name are answered by the same managers, in publish order.
		EventBus.Instance.Publish(new GetAvailableCurrencyByName(CurrencyName.Diamonds, answers.Add));
		EventBus.Instance.Publish(new GetAvailableCurrencyByName(CurrencyName.Coins, answers.Add));
		Assert.Equal(new[] { 15, 30 }, answers);
	}

	[Fact]
	public void ADailyFreeGrantsItsQuantityOncePerPeriod()
	{
		// Consumed before the coins module has started, the package only logs that something is
		// missing.
		new DailyFreeCoinPackage("coins_free", PayingStatus.any, new List<ShopType>()).Consume(PurchaseResult.skippedFlow);
		Assert.Contains("cannot be used because missing", string.Join("\n", logs));
		Start<CoinsMHModule>();
		CoinManager coins = null;
		// coins is used on the very next line, so the sticky request must call the listener at
		// once with the manager already provided.
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<CoinManager>>(this, e => coins = e.instance);
		FreeCoinsCooldown cooldown = coins.GetDailyCooldown();
		int claims = 0;
		EventBus.Instance.AddListener<RewardWasClaimed<FreeCoinsCooldown>>(this, e => claims++);
		new IAPManager();
		var free = new DailyFreeCoinPackage("coins_free", PayingStatus.any, new List<ShopType>());

		Assert.True(cooldown.CanBeClaimed());
		EventBus.Instance.Publish(new IAPChannel.PurchaseStart(free));
		Run(0.1f);
		// Buying the free package through IAPManager grants 10 coins and raises one claim event.
		Assert.Equal(10, Balance<Currency.Coins>());
		Assert.Equal(1, claims);
		Assert.False(cooldown.CanBeClaimed());
		// The cooldown is one day: a claim made 24 h minus 5 s ago still blocks, while one made
		// exactly 86400 s ago allows a new claim.
		cooldown.SetLastClaim(DateTimeUtil.GetUnixTimestamp() - 60 * 60 * 24 + 5);
		Assert.False(cooldown.CanBeClaimed());
		cooldown.SetLastClaim(DateTimeUtil.GetUnixTimestamp() - 60 * 60 * 24);
		Assert.True(cooldown.CanBeClaimed());
	}

	[Fact]
	public void TheConverterModuleBuildsDiamondsToMagicAtItsRateAndRefusesOtherPairs()
	{
		var module = Start<CurrencyConverterMHModule>();
		// The private converter is read by reflection. By default it converts diamonds to magic at
		// a rate of 0.1.
		var converter = (CurrencyConverter<Currency.Diamonds, Currency.Magic>)typeof(CurrencyConverterMHModule)
			.GetField("currencyConverter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
		Assert.Equal(0.1f, converter.rate);

		// A target equal to the source only logs an error. Diamonds to coins and magic to coins
		// both throw.
		module.to_currency.value = "Diamonds";
		module.AtStartApp();
		Assert.Contains("Cannon create converter from diamonds to Diamonds", string.Join("\n", logs));
		module.to_currency.value = "coins";
		Assert.Throws<UnityException>(() => module.AtStartApp());
		module.from_currency.value = "magic";
		Assert.Throws<UnityException>(() => module.AtStartApp());
	}
}

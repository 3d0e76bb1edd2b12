/*
 * Exercises the shop layer. ShopModel chooses and orders currency packages from the shop type,
 * offer and paying status. MagicShopManager picks which shop to open from the magic balance, the
 * welcome-modal flag and the paying status, and it remembers the last shop announced on the bus.
 * When magic runs out, the board's magic manager sends the user to a shop screen instead. The
 * tests share the store from StartStore and the global EventBus, so each one adds its own
 * listeners and flows before publishing.
 */
using System.Collections.Generic;
using System.Linq;
using AlraVex;
using DRADAFEN;
using Jalbelio.Currencies;
using Jalbelio.Events;
using Jalbelio.Modals;
using Jalbelio.Navigation;
using Xunit;
using static AlraVex.MHNavigationChannel;
using static CurrencyTests;
using static PackageTests;
using static TestBoard;

public class ShopTests : GameTest
{
	/// <summary>
	/// Reduces packages to their SKU strings so that orderings can be compared as plain string
	/// arrays.
	/// </summary>
	private static string[] Skus(IEnumerable<CurrencyPackage> packages)
	{
		return packages.Select(p => p.GetSku()).ToArray();
	}

	[Fact]
	public void TheShopModelOrdersTheValidPackagesOfItsShopCheapestFirstAndDearestFirstForDolphins()
	{
		StartStore();
		var model = new ShopModel(ShopType.defaultShop, OfferType.none, PayingStatus.nonPayer);
		// Free packages come first, then paid ones by rising price; at equal prices (0.99, 4.99)
		// the magic package precedes the diamonds one.
		Assert.Equal(new[] { "1_magic_0_free", "5_diamonds_0_free", "5_magic_0.99", "50_diamonds_0.99", "12_magic_1.99", "35_magic_4.99", "300_diamonds_4.99", "80_magic_9.99" }, Skus(model.GetPackages()));
		// Free packages are passed over, so the cheapest paid price, 0.99, decides, and its magic
		// package is expected.
		Assert.Equal("5_magic_0.99", model.GetLowestPricePackage().GetSku());
		Assert.Equal(new[] { "1_magic_0_free", "5_diamonds_0_free" }, Skus(model.GetFreePackages()));
		Assert.Equal(new[] { CurrencyName.Magic, CurrencyName.Diamonds }, model.GetCurrenciesInShop());

		// For dolphins the zero shop lists the dearest package first and puts the free one last.
		var dolphin = new ShopModel(ShopType.zeroShop, OfferType.none, PayingStatus.dolphin);
		Assert.Equal(new[] { "180_magic_19.99", "80_magic_9.99", "35_magic_4.99", "12_magic_1.99", "1_magic_0_free" }, Skus(dolphin.GetPackages()));
		// With any paying status, the narrow-loss shop holds its single timed package.
		Assert.Equal(new[] { "5_magic_0.99_time_3" }, Skus(new ShopModel(ShopType.narrowLoss, OfferType.none, PayingStatus.any).GetPackages()));

		// A convert-during-round shop built for diamonds has no lowest-price package and lists
		// only that currency.
		var convert = new ShopModel(ShopType.convertDuringRound, OfferType.none, PayingStatus.regular, CurrencyName.Diamonds);
		Assert.Null(convert.GetLowestPricePackage());
		Assert.Equal(new[] { CurrencyName.Diamonds }, convert.GetCurrenciesInShop());
	}

	[Fact]
	public void TheShopManagerPicksTheShopAndTheShopNodeAttachesItOrTheOneGiven()
	{
		UserManager user = StartStore();
		var manager = new MagicShopManager();
		Assert.Equal(ShopType.defaultShop, manager.GetValidShopToOpen());
		// After the magic balance is lowered by 5, the welcome shop is picked until its modal
		// counts as shown.
		Add<Currency.Magic>(-5);
		Assert.Equal(ShopType.welcomeShop, manager.GetValidShopToOpen());
		WelcomePackageShop.SetWelcomeShopModalShown(true);
		Assert.Equal(ShopType.zeroShop, manager.GetValidShopToOpen());
		WelcomePackageShop.SetWelcomeShopModalShown(false);
		// A regular payer gets the zero shop even with the welcome flag cleared again.
		user.UserPayingStatus = PayingStatus.regular;
		Assert.Equal(ShopType.zeroShop, manager.GetValidShopToOpen());

		var opened = new ShopModel(ShopType.zeroShop, OfferType.none, PayingStatus.regular);
		// Publishing is enough; the manager records the shop as soon as each event arrives, and a
		// cross-promo sale replaces it too.
		EventBus.Instance.Publish(new ShopChannel.ShopModalOpened(opened));
		Assert.Same(opened, manager.GetLastOpenedShop());
		var sale = new ShopModel(ShopType.defaultShop, OfferType.none, PayingStatus.regular);
		EventBus.Instance.Publish(new XPromoChannel.XPromoSaleOpened(sale));
		Assert.Same(sale, manager.GetLastOpenedShop());

		// MagicShopScreen is routed through a real MagicShopNode. Opened without a shop type, it
		// attaches the shop the manager picks (the zero shop here); a ShopType passed with Open
		// overrides that pick.
		var flow = new NavigationTests.TestFlow();
		flow.nodes["MagicShopScreen"] = new MagicShopNode();
		Manager.Instance.Setup(flow);
		EventBus.Instance.Publish(new NavigationChannel.Open(new MagicShopScreen(Manager.ScreenType.Modal)));
		Assert.Equal("ZeroMagicShopPrefab(Clone)", NavigationTests.OpenModal("MagicShopScreen").GetComponent<ModalViewModel>().myContentGO.transform.GetChild(0).name);
		EventBus.Instance.Publish(new NavigationChannel.Open(new MagicShopScreen(Manager.ScreenType.Modal), ShopType.narrowLoss));
		Assert.Equal("NarrowLossShop(Clone)", NavigationTests.OpenModal("MagicShopScreen").GetComponent<ModalViewModel>().myContentGO.transform.GetChild(0).name);
	}

	/// <summary>
	/// An IShopManager that always allows the convert shop during a round. It is provided on the
	/// sticky channel late in the magic test.
	/// </summary>
	private class ConvertingShopManager : IShopManager
	{
		public ShopType GetValidShopToOpen() { return ShopType.defaultShop; }
		public bool CanOpenConvertShopDuringRound() { return true; }
	}

	[Fact]
	public void MagicOnTheUsersBoardIsChargedWhenTheCardLandsAndDisabledWhenNoBlockedCardIsLeft()
	{
		StartStore();
		new MagicShopManager();
		var board = New();
		// The face-up 9C lies on the AH, so the ace is blocked and gives the magic action
		// something to free.
		Put(board, board.pilesTableau[0], "_3S _AH 9C");
		new UserBoardMagicManager().init(board.player);
		var states = new List<MagicPowerUp.MagicState>();
		// Collects magic state changes from the board bus and screen opens from the global bus.
		board.myBus.AddListener<BoardChannel.MagicStateEvent>(this, e => states.Add(e.state));
		var opened = new List<MHScreen>();
		EventBus.Instance.AddListener<NavigationChannel.Open>(this, e => opened.Add(e.screen));

		// The first action frees the AH to the heart foundation and spends one magic (5 to 4) with
		// no state change; the second spends another and publishes Disabled.
		board.myBus.Publish(new BoardChannel.MagicActionEvent());
		// The foundation card may carry the blocked mark, so the mark is trimmed before comparing.
		Assert.Equal("AH", Show(board.pileFoundations[AlraVex.CardSuit.HEART]).TrimStart('!'));
		Assert.Equal(4, Balance<Currency.Magic>());
		Assert.Empty(states);
		board.myBus.Publish(new BoardChannel.MagicActionEvent());
		Assert.Equal(3, Balance<Currency.Magic>());
		Assert.Equal(new[] { MagicPowerUp.MagicState.Disabled }, states);

		Put(board, board.pilesTableau[1], "_2H 8D");
		// This takes the balance from 3 to 0, so the next action moves no card and opens the meta
		// shop screen instead.
		Add<Currency.Magic>(-3);
		board.myBus.Publish(new BoardChannel.MagicActionEvent());
		Assert.Equal("_2H 8D", Show(board.pilesTableau[1]));
		Assert.IsType<MagicShopMetaScreen>(opened.Single());

		// Once a shop manager that allows converting is provided, the same out-of-magic action
		// opens ConvertDuringRoundScreen.
		EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<IShopManager>(new ConvertingShopManager()));
		board.myBus.Publish(new BoardChannel.MagicActionEvent());
		Assert.IsType<ConvertDuringRoundScreen>(opened.Last());
	}
}

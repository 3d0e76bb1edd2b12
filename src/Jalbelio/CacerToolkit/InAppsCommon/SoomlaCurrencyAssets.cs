using System.Collections.Generic;
using DRADAFEN;
using Jalbelio.Base;
using MHAds.Module;
using static DRADAFEN.CurrencyPackage;

namespace Jalbelio.CacerToolkit.InAppsCommon
{
	/// <summary>
	/// The store's catalogue: every package by its sku, with the shops it is listed in and the
	/// paying status it is offered to. Made once by the IAPManager at start.
	/// </summary>
	public class SoomlaCurrencyAssets
	{
		public static SoomlaCurrencyAssets Instance { get; private set; }

		private readonly List<CurrencyPackage> packages;

		public SoomlaCurrencyAssets()
		{
			List<ShopType> shops = new List<ShopType> { ShopType.defaultShop, ShopType.zeroShop };
			packages = new List<CurrencyPackage> {
				new MagicPackage("5_magic_0.99", PayingStatus.nonPayer, OfferType.none, shops, false, new[] { TagType.Smallest }),
				new MagicPackage("12_magic_1.99", PayingStatus.any, OfferType.none, shops),
				new MagicPackage("35_magic_4.99", PayingStatus.any, OfferType.none, shops, false, new[] { TagType.MostPopular }),
				new MagicPackage("80_magic_9.99", PayingStatus.any, OfferType.none, shops, false, new[] { TagType.BestValue }),
				new MagicPackage("180_magic_19.99", PayingStatus.dolphin, OfferType.none, shops),
				new DiamondPackage("50_diamonds_0.99", PayingStatus.any, OfferType.none, new List<ShopType> { ShopType.defaultShop }),
				new DiamondPackage("300_diamonds_4.99", PayingStatus.any, OfferType.none, new List<ShopType> { ShopType.defaultShop }),
				new MagicPackage("25_magic_0.99", PayingStatus.nonPayer, OfferType.none, new List<ShopType> { ShopType.welcomeShop }, false, new[] { TagType.BestValue }),
				new MagicPackage("5_magic_0.99_time_3", PayingStatus.any, OfferType.none, new List<ShopType> { ShopType.narrowLoss }),
				new DailyFreeMagicPackage("1_magic_0_free", PayingStatus.any, shops),
				new DailyFreeDiamondPackage("5_diamonds_0_free", PayingStatus.any, new List<ShopType> { ShopType.defaultShop })
			};
			if (MHModel.GetMHModule<RewardedAdMHModule>() != null)
			{
				packages.Add(new RewardedAdDiamondPackage("5_diamonds_0_adfree", PayingStatus.any, new List<ShopType> { ShopType.defaultShop }));
			}
			Instance = this;
		}

		public List<CurrencyPackage> GetPackages()
		{
			return packages;
		}

		/// <summary>
		/// The valid packages of the shop type and offer for the paying status: a package offered to
		/// any status fits every status, and the status any takes the packages of every status.
		/// </summary>
		public List<CurrencyPackage> GetValidPackages(ShopType type, PayingStatus status, OfferType offer)
		{
			return packages.FindAll(package => package.GetShopType().Contains(type) && package.GetOfferType() == offer
				&& (status == PayingStatus.any || package.GetTargetUser() == PayingStatus.any || package.GetTargetUser() == status)
				&& package.IsValid());
		}
	}
}

using System.Collections;
using System.Collections.Generic;
using System;
using Jalbelio.Base;
using Jalbelio.CacerToolkit.InAppsCommon;
using Jalbelio.Currencies;
using Jalbelio.Events;
using DRADAFEN;
using System.Linq;

////////////////////////////////////////////////////////////////////////////////
///////////////////////////////////SHOP MODEL !=============<>
////////////////////////////////////////////////////////////////////////////////
public class ShopModel : MHModel
{
	private ShopType type;
	private OfferType offer;


	/// <summary>The paying status of the user</summary>
	private PayingStatus status;

	/// <summary>Special case when the shop has to display specific currency, no other currency is available</summary>
	private CurrencyName overrideMainCurrency;

	private List<CurrencyPackage> packages;

	/// <summary>
	/// When packagesUnordered is null, the valid packages for type, status and offer are fetched.
	/// Dolphin users see the most expensive package first and everyone else the cheapest first. A
	/// PurchaseEnd listener is registered, and it removes itself after a completed store purchase.
	/// </summary>
	public ShopModel (ShopType type,
	                   OfferType offerType,
	                   PayingStatus status,
	                   ICollection<CurrencyPackage> packagesUnordered = null)
	{
		this.type = type;
		this.offer = offerType;
		this.status = status;

		if (packagesUnordered == null) {
			packagesUnordered = SoomlaCurrencyAssets.Instance.GetValidPackages (this.type, status, this.offer);
		}

		if (status == PayingStatus.dolphin) {
			// OrderBy and OrderByDescending are stable, so packages with equal prices keep their
			// input order.
			packages = new List<CurrencyPackage> (packagesUnordered.OrderByDescending (package => package.GetPriceSku ())).ToList ();
		} else {
			packages = new List<CurrencyPackage> (packagesUnordered.OrderBy (package => package.GetPriceSku ())).ToList ();
		}

		if (packages.Count == 0) {
			Logger.Warn ("ShopModel created but with an empty package list." + type.ToString ());
		}
		AddListeners ();
	}

	/// <summary>
	/// Same as above, but with no empty-list warning. overrideCurrencyName is what
	/// GetCurrenciesInShop returns when there are no packages.
	/// </summary>
	public ShopModel (ShopType type,
	                  OfferType offerType,
	                  PayingStatus status,
	                  CurrencyName overrideCurrencyName,
	                  ICollection<CurrencyPackage> packagesUnordered = null)
	{
		this.type = type;
		this.offer = offerType;
		this.status = status;
		this.overrideMainCurrency = overrideCurrencyName;

		if (packagesUnordered == null) {
			packagesUnordered = SoomlaCurrencyAssets.Instance.GetValidPackages (this.type, status, this.offer);
		}

		if (status == PayingStatus.dolphin) {
			packages = new List<CurrencyPackage> (packagesUnordered.OrderByDescending (package => package.GetPriceSku ())).ToList ();
		} else {
			packages = new List<CurrencyPackage> (packagesUnordered.OrderBy (package => package.GetPriceSku ())).ToList ();
		}

		AddListeners ();
	}
	
	/// <summary> Return type of shop visualiser(cash, coin, cash)</summary>
	public ShopType GetShopType () {
		return type;
	}

	/// <summary>Get all packages without the filter</summary>
	public List<CurrencyPackage> GetPackages () {
		return packages;
	}

	/// <summary>Number of packages in this model</summary>
	public int GetNumberOfPackages () {
		return packages.Count;
	}

	/// <summary>The cheapest package</summary>
	public CurrencyPackage GetLowestPricePackage() {
		if (packages.Count == 0) {
			return null;
		}
		// The seed price is ignored until a candidate exists, because the null check accepts the
		// first paid package. Free packages are skipped. For prices free, 3, 1 the package priced
		// 1 is returned. If every package is free, the result is null.
		var cheapestStorePackagePrice = packages[0].GetPriceSku();
		CurrencyPackage cheapestStorePackage = null;
		foreach (CurrencyPackage package in packages) {
			if (!package.IsFree()) {
				if ((cheapestStorePackage == null) || cheapestStorePackagePrice > package.GetPriceSku()) {
					cheapestStorePackage = package;
					cheapestStorePackagePrice = package.GetPriceSku();
				}
			}
		}
		return cheapestStorePackage;
	}

	/** FREE PACKAGES */

	/// <summary>Returns the free package from the model, note that a user may only have 1 or 0 free packages</summary>
	public List<CurrencyPackage> GetFreePackages (bool includeInvalid = true)
	{
		List<CurrencyPackage> frees = new List<CurrencyPackage> ();
		foreach (var package in packages) {
			if (package.IsFree ()) {
				if (includeInvalid || (!includeInvalid && package.IsValid ())) {
					// Inserting at frees.Count appends just like Add, so the result follows the
					// sorted package order.
					if (package as IRewardedAdPackage != null) {
						frees.Add (package);
					} else {
						frees.Insert (frees.Count, package);
					}
				}
			}
		}
		return frees;
	}

	/// <summary>All currencies within his shop</summary>
	public virtual List<CurrencyName> GetCurrenciesInShop ()
	{
		var currencyList = new List<CurrencyName> ();
		// With no packages the result is a single entry, overrideMainCurrency. That is the enum
		// default when the first constructor was used.
		if (this.GetPackages ().Count () != 0) {
			foreach (var package in this.GetPackages ()) {
				if (!currencyList.Contains (package.currencyType)) {
					currencyList.Add (package.currencyType);
				}
			}
		} else {
			//For the no package, e.g daily free rewards
			//The override currency is used to used to decides which currency to display in shop
			List<CurrencyName> currencyNames = new List<CurrencyName> ();
			currencyNames.Add (overrideMainCurrency);
			return currencyNames;
		}

		return currencyList;
	}

	public PayingStatus GetUserPayingStatus ()
	{
		return status;
	}

	/// <summary>Event listener for IAP packages that end in the shops.</summary>
	protected void AtPurchaseEnd (IAPChannel.PurchaseEnd e)
	{
		Logger.Info ("ShopModel AtPurchaseEnd " + e.result + " user bought " + e.package.name + " isStore = " + e.package.IsStorePackage ());
		// Only a completed store purchase unregisters the model. Free claims and failed purchases
		// leave it listening.
		if (e.package.IsStorePackage ()) {
			if (PurchaseResult.ok == e.result || PurchaseResult.notValid == e.result) {
				RemoveListeners ();
			}
		}
	}

	public override string ToString ()
	{
		return string.Format ("[ShopModel] {0} {1} {2}", type, offer, status);
	}

	#region Listeners

	public void AddListeners ()
	{
		EventBus.Instance.AddListener<IAPChannel.PurchaseEnd> (this, AtPurchaseEnd);
	}

	public void RemoveListeners ()
	{
		EventBus.Instance.RemoveAllListeners (this);
	}

	#endregion
}

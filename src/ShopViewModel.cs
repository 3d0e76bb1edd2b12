using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalbelio.Base;
using DRADAFEN;
using Jalbelio.MHResources;
using System;
using Jalbelio.CacerToolkit.InAppsCommon;
using Jalbelio.Events;
using Jalbelio.Currencies;
using Jalbelio.AdsFree;
using AlraVex;
using Rewards = Jalbelio.Currencies.Rewards;

/// <summary>
/// Shows one pooled row per package. The single visible free row and the cheapest paid row take
/// turns: the cheapest paid row appears only when no valid free package exists.
/// </summary>
public class ShopViewModel : MHBehaviour, IShopListVM
{
	public Sprite[] shopProductImages;

	protected ShopModel model;
	/// <summary>A dictionary of references to the game objects because we cannot attach the models to these children.
	/// This would be easier if we could have an MHModel for every child</summary>
	private Dictionary<CurrencyPackage, GameObject> allPackagesGO;
	private Dictionary<CurrencyPackage, GameObject> freePackagesGO;

	/// <summary>The sku package with the lowest price (isStorePackage) It will be displayed even if not valid - becoming a reminder to the user of
	/// what could be.</summary>
	private CurrencyPackage skuSmallestStorePackage;
	/// <summary>Reference to GameObject of the smallest package.</summary>
	private GameObject skuSmallestStorePackageGO;
	/// <summary>Associates specific free package types with a prefab.</summary>
	private Dictionary<IFreePackageType, string> freePrefabs;

	#region Prefab Setup event handling
	
	/// <summary>
	/// A free package whose type is missing from this map makes AddDailyFreeViewForPackage throw
	/// KeyNotFoundException.
	/// </summary>
	public ShopViewModel() {
		var dictionary = new Dictionary<IFreePackageType, string>();
		dictionary.Add(DRADAFEN.IFreePackageType.DailyFree, "DailyFreePrefab");
		dictionary.Add(DRADAFEN.IFreePackageType.AdsReward, "AdsFreePrefab");
		freePrefabs = dictionary;
	}

	/// <summary>
	/// Rows are built one per frame after this call. Handlers skip a package whose row is not
	/// built.
	/// </summary>
	public void AttachModel (ShopModel model)
	{
		this.model = model;

		EventBus.Instance.AddListener<IAPChannel.PurchaseEnd>(this, AtPurchaseEnd);


		EventBus.Instance.AddListener<CurrenciesChannel.RewardWasClaimed<Rewards.FreeMagicCooldown>>(this, AtDailyFreeClaimed);
		EventBus.Instance.AddListener<CurrenciesChannel.RewardWasClaimed<Rewards.FreeDiamondsCooldown>>(this, AtDailyFreeClaimed);
		//For rewarded ad cooldowns
		EventBus.Instance.AddListener<CurrenciesChannel.RewardWasClaimed<RewardedAdCooldownDiamonds>>(this, AtAdsFreeCooldownClaimed);

		StartCoroutine(CreateProductViews());
	}

	protected IEnumerator CreateProductViews() {
		allPackagesGO = new Dictionary<CurrencyPackage, GameObject>(model.GetPackages().Count);
		freePackagesGO = new Dictionary<CurrencyPackage, GameObject>(1);
		List<CurrencyPackage> packages = model.GetPackages();
		skuSmallestStorePackage = model.GetLowestPricePackage();
		if (skuSmallestStorePackage == null) {
			Debug.LogError("GetLowestPricePackage is null for " + model.ToString());
		} else {
			this.Log("skuSmallestStorePackage is " + skuSmallestStorePackage.ToString());
		}
		int packageSpriteIndex = 0;
		// packageSpriteIndex counts only paid rows, so free rows use no image. For packages free,
		// A, B, A gets image 0 and B gets image 1.
		for (int i = 0; i < packages.Count; ++i) {
			CurrencyPackage package = packages[i];
			if (package.IsFree()) {
				GameObject gO = AddDailyFreeViewForPackage((package as IFreePackage), i);
				freePackagesGO[package] = gO;
				allPackagesGO[package] = gO;
			} else {
				GameObject packageGO = AddProductViewForPackage(package, i, packageSpriteIndex);
				allPackagesGO[package] = packageGO;
				// Matched by SKU here, while RefreshPackageVisiblity compares by reference.
				if (package.GetSku() == skuSmallestStorePackage.GetSku()) {
					skuSmallestStorePackageGO = packageGO;
				}
				packageSpriteIndex += 1;
			}
			yield return null;
		}
		if (skuSmallestStorePackageGO == null){
			//This is an error condition, we use the GO in setting state of package visibility.
			Debug.LogError("Cannot find the smallest package GO");
		}
		//From here prefab is loaded
		RefreshPackageVisiblity();
	}

	private GameObject AddProductViewForPackage (CurrencyPackage package, int packageIndex, int packageSpriteIndex) {
		GameObject slot = PoolManager.SpawnObject (ResourceLoader.LoadPrefab ("ShopModals", "ShopProductPrefab"));
		slot.gameObject.transform.SetParent (transform);
		slot.name = "ShopProductPrefab " + package.GetSku ().ToString ();
		GameObjectHelper.ResetLocalPositionScaleRotation (slot);
		var currencyPackageVM = slot.GetComponent<CurrencyPackageVM> ();
		currencyPackageVM.AttachPackage (package);
		
		int spriteId = packageSpriteIndex;
		// Reverses the image order for dolphin users. With 5 images, paid index 0 gets image 4 and
		// index 2 gets image 2.
		if (model.GetUserPayingStatus () == PayingStatus.dolphin) {
			spriteId = shopProductImages.Length - 1 - packageSpriteIndex;
		}
		// Out-of-range indexes fall back to the last image. With 5 images, paid index 5 gets image
		// 4.
		if (spriteId < 0 || spriteId >= shopProductImages.Length) {
			Debug.LogError ("Not enough product images");
			spriteId = shopProductImages.Length - 1;
		}
		
		currencyPackageVM.SetProductImageSprite (shopProductImages [spriteId]);
		// The last position is counted over the full package list, free packages included.
		currencyPackageVM.HideSeparatorLine (packageIndex == model.GetNumberOfPackages () - 1);		
		currencyPackageVM.EnableTagOnProduct (package.GetTags ());
		slot.SetActive(false);
		return slot;
	}
	
	private GameObject AddDailyFreeViewForPackage (IFreePackage package, int packageIndex) {
		string prefab = freePrefabs[package.GetFreeType()];
		GameObject go = PoolManager.SpawnObject (ResourceLoader.LoadPrefab ("DailyFreeInShop", prefab));
		go.gameObject.transform.SetParent (transform);
		go.name = "FreePackage " + package.GetSku ().ToString ();
		GameObjectHelper.ResetLocalPositionScaleRotation (go);
		var packVM = go.GetComponent<DailyFreeViewModel> ();
		packVM.AttachPackage (package as CurrencyPackage);
		packVM.HideSeparatorLine(packageIndex == model.GetNumberOfPackages() - 1);
		go.SetActive(false);
		return go;
	}

	#endregion

	#region IAP Purchases

	private void AtPurchaseEnd(IAPChannel.PurchaseEnd e) {
		// Rows of free packages always trigger the animation, rows of store packages only on ok or
		// notValid. Visibility is refreshed after every result.
		GameObject go;
		if ((!e.package.IsStorePackage() || (PurchaseResult.ok == e.result) || (PurchaseResult.notValid == e.result)) && allPackagesGO.TryGetValue(e.package, out go)) {
			//Only store packages need to be checked for success of purchase
			//Free packages always need a visual update
			if (go == null) {
				return;
			}

			CurrencyPackageVM cpVM = go.GetComponent<CurrencyPackageVM> ();
			
			// Only Magic and Diamonds rows publish a position for the currency fly animation.
			switch (e.package.currencyType) {
			case Jalbelio.Currencies.CurrencyName.Magic:
				SetCurrencyAnimationPositionForItem<Currency.Magic>(go, !e.package.IsStorePackage());			
				break;
			case Jalbelio.Currencies.CurrencyName.Diamonds:
				SetCurrencyAnimationPositionForItem<Currency.Diamonds>(go, !e.package.IsStorePackage());
				break;
			default:
		        Debug.LogError("Currency not implemented in ShopViewModel!");
                break;
			}
		}
		RefreshPackageVisiblity();
	}

	private void AtDailyFreeClaimed(CurrenciesChannel.RewardWasClaimed<Rewards.FreeMagicCooldown> e) {
		if (freePackagesGO != null && freePackagesGO.ContainsKey(e.package) && freePackagesGO[e.package] != null) {
			Vector3 packagePos = freePackagesGO[e.package].transform.position;
			EventBus.Instance.Publish<ShopChannel.CurrencyPackReceived<Currency.Magic>> (new ShopChannel.CurrencyPackReceived<Currency.Magic>(packagePos, true));
		}
	}
	
	private void AtDailyFreeClaimed(CurrenciesChannel.RewardWasClaimed<Rewards.FreeDiamondsCooldown> e) {
		if (freePackagesGO != null && freePackagesGO.ContainsKey(e.package) && freePackagesGO[e.package] != null) {
			Vector3 packagePos = freePackagesGO[e.package].transform.position;
			EventBus.Instance.Publish<ShopChannel.CurrencyPackReceived<Currency.Diamonds>> (new ShopChannel.CurrencyPackReceived<Currency.Diamonds>(packagePos, true));
		}
	}
	
	private void AtAdsFreeCooldownClaimed(CurrenciesChannel.RewardWasClaimed<RewardedAdCooldownDiamonds> e) {
		if (freePackagesGO != null && freePackagesGO.ContainsKey(e.package) && freePackagesGO[e.package] != null) {
			Vector3 packagePos = freePackagesGO[e.package].transform.position;
			EventBus.Instance.Publish<ShopChannel.CurrencyPackReceived<Currency.Diamonds>> (new ShopChannel.CurrencyPackReceived<Currency.Diamonds>(packagePos, true));
		}
	}

	#endregion
	
	/// <summary>Hide a GameObject containing a package if no packages are currently free, show only 1 if there are free packages</summary>
	private void RefreshPackageVisiblity() {
		CurrencyPackage freePackage = null;
		GameObject packageGO = null;
		// Only valid free packages count, and only the first in model order is shown.
		// ProductWasViewedInShop is called on every refresh, not once per opening.
		var freePackages = model.GetFreePackages(false);
		if (freePackages.Count > 0){
			freePackage = freePackages[0];
			if (freePackage is DRADAFEN.IRewardedAdPackage) {
				(freePackage as DRADAFEN.IRewardedAdPackage).ProductWasViewedInShop(model.GetShopType());
			}
			this.Log("RefreshPackageVisiblity - found free " + freePackage );
		} else {
			this.Log("RefreshPackageVisiblity - no free");
		}
		foreach(CurrencyPackage package in allPackagesGO.Keys) {
			packageGO = allPackagesGO[package];
			bool isSkuSmallestStorePackage = package == skuSmallestStorePackage;
			if (package.IsFree()) {
				//Show free packages
				packageGO.SetActive(package == freePackage);
			} else if (isSkuSmallestStorePackage) {
				// The cheapest paid row shows even when it is invalid, as long as no free row is
				// visible.
				packageGO.SetActive(freePackage == null);
			} else {
				// All other paid rows show only while valid.
				packageGO.SetActive(package.IsValid());
			}
		}
	}
	
	private void SetCurrencyAnimationPositionForItem<T>(GameObject item, bool isDailyFree = false) where T : Currency {
		Vector3 itemPos = item.transform.position;
		EventBus.Instance.Publish<ShopChannel.CurrencyPackReceived<T>> (new ShopChannel.CurrencyPackReceived<T>(itemPos, isDailyFree));
	}

	#region Cleanup
	
	public void RemoveListeners () {
		EventBus.Instance.RemoveAllListeners(this);
	}

	private void OnDestroy() {
		// The view also unregisters the model, since after a closed shop nothing else here removes
		// the model's listener.
		model.RemoveListeners();
		RemoveListeners();
		model = null;

		foreach (GameObject packageVM in allPackagesGO.Values) {
			if (packageVM != null) {
				// Rows go back to the pool instead of being destroyed with this object.
				packageVM.GetComponent<IPoolRelease>().ReleaseObject();
			}
		}
		allPackagesGO.Clear();
		freePackagesGO.Clear();
	}

	#endregion
}

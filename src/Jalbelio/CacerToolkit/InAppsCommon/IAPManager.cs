using System.Collections;
using Billing;
using DRADAFEN;
using Jalbelio.Base;
using Jalbelio.Events;

namespace Jalbelio.CacerToolkit.InAppsCommon
{
	/// <summary>
	/// Handles the purchases of the catalogue's packages. A free package is consumed on the next
	/// frame, as skippedFlow (credited, paying status untouched); a store package is bought through
	/// the billing store, whose answer becomes success or canceled. The package consumes the
	/// result, then PurchaseEnd announces it.
	/// </summary>
	public class IAPManager : MHModel
	{
		public IAPManager() : base()
		{
			foreach (CurrencyPackage package in new SoomlaCurrencyAssets().GetPackages())
			{
				if (package.IsStorePackage())
				{
					// The store names and prices each product; its answer is kept on the package.
					BillingStore.AddProduct(GetProductId(package), package.GetSku(), package.GetPriceSku());
					StoreProduct product = BillingStore.GetProduct(GetProductId(package));
					package.name = product.title;
					package.price = product.price;
					package.displayPrice = product.displayPrice;
					package.currencyCode = product.currencyCode;
				}
			}
			EventBus.Instance.AddListener<IAPChannel.PurchaseStart>(this, AtPurchaseStart);
			EventBus.Instance.AddListener<IAPChannel.PackagesStatus>(this, AtPackagesStatus);
		}

		private static string GetProductId(CurrencyPackage package)
		{
			return ConfigManager.ConfigStore.Store_package_prefix + package.GetSku();
		}

		private void AtPackagesStatus(IAPChannel.PackagesStatus e)
		{
			// The store's details are read at start, so they are already on the packages.
			e.callback();
		}

		private void AtPurchaseStart(IAPChannel.PurchaseStart e)
		{
			CurrencyPackage package = e.package;
			if (package.IsFree())
			{
				// Ends on the next frame, as the store answers, so that the start has reached
				// every listener (the shop hides its close button, the balance waits) before it ends.
				mono.StartCoroutine(EndFreePurchase(package));
				return;
			}
			BillingStore.Purchase(GetProductId(package), delegate(bool paid) {
				EndPurchase(package, paid ? PurchaseResult.success : PurchaseResult.canceled);
			});
		}

		private IEnumerator EndFreePurchase(CurrencyPackage package)
		{
			yield return null;
			EndPurchase(package, PurchaseResult.skippedFlow);
		}

		private void EndPurchase(CurrencyPackage package, PurchaseResult result)
		{
			Log("Purchase of " + package.GetSku() + " ended: " + result);
			package.Consume(result);
			EventBus.Instance.Publish(new IAPChannel.PurchaseEnd(package, result));
		}
	}
}

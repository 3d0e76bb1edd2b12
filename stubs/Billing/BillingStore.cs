// Stand-in for the platform billing store: holds the products the game registers and answers every purchase unpaid (canceled), unless a test pays it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Billing
{
	public class StoreProduct
	{
		public string productId;
		public string title;
		public float price;
		public string displayPrice;
		public string currencyCode = "USD";
	}

	public static class BillingStore
	{
		static readonly Dictionary<string, StoreProduct> products = new Dictionary<string, StoreProduct>();
		static readonly HashSet<string> paidByTest = new HashSet<string>();

		public static void AddProduct(string productId, string title, float price)
		{
			products[productId] = new StoreProduct {
				productId = productId,
				title = title,
				price = price,
				displayPrice = "$" + price.ToString("0.00", CultureInfo.InvariantCulture)
			};
		}

		// Null for a product the store does not sell.
		public static StoreProduct GetProduct(string productId)
		{
			StoreProduct product;
			return products.TryGetValue(productId, out product) ? product : null;
		}

		// Calls back on the next frame, as a store answers later, with whether the user paid: the user of this store never does, only a test's PayNextPurchase makes the next purchase of that product paid.
		public static void Purchase(string productId, Action<bool> onResult)
		{
			bool paid = products.ContainsKey(productId) && paidByTest.Remove(productId);
			UnityEngine.Debug.Log("BillingStore: purchase of " + productId + (paid ? " paid" : " canceled"));
			Action answer = null;
			answer = () => {
				UnityEngine.StandIn.Player.Updating -= answer;
				onResult(paid);
			};
			UnityEngine.StandIn.Player.Updating += answer;
		}

		// For tests: the next purchase of the product is paid.
		public static void PayNextPurchase(string productId)
		{
			paidByTest.Add(productId);
		}
	}
}

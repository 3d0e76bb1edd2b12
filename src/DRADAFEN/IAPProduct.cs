/*
 * Base for all purchasable products. It holds a currency, a name and an integer quantity whose
 * meaning each subclass sets, and subclasses apply a purchase result in Consume.
 */
using Jalbelio.Base;
using Jalbelio.Currencies;
using UnityEngine;

namespace DRADAFEN
{
	public abstract class IAPProduct : MHModel
	{
		protected CurrencyName currencyName;
		protected string name;
		protected int quantity;

		public IAPProduct(string name = "") : base()
		{
			this.name = name;
		}

		public int GetQuantity()
		{
			return quantity;
		}

		public void SetQuantity(int newQuantity)
		{
			this.quantity = newQuantity;
		}

		public string GetName()
		{
			return name;
		}

		public CurrencyName GetCurrencyName()
		{
			return currencyName;
		}

		public abstract void Consume(PurchaseResult purchaseResult);

		public override string ToString()
		{
			// A 500-coin product prints as "[Coins] 500".
			return "[" + currencyName + "] " + quantity;
		}
	}
}

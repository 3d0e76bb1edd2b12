using System;
using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Events;
using static Jalbelio.Currencies.CurrenciesChannel;

namespace Jalbelio.Currencies
{
	/// <summary>
	/// Keeps the balance of the currency T in player prefs and answers its CurrenciesChannel
	/// requests, as MagicManager does for magic. A stored -1 means the balance was never set: the
	/// first read grants the starting quantity.
	/// </summary>
	public abstract class CurrencyManager<T> : MHModel where T : Currency
	{
		private readonly string quantityKey;
		private readonly CurrencyName currencyName;
		private readonly int startingQuantity;

		protected CurrencyManager(string quantityKey, CurrencyName currencyName, int startingQuantity) : base()
		{
			this.quantityKey = quantityKey;
			this.currencyName = currencyName;
			this.startingQuantity = Mathf.Max(0, startingQuantity);

			EventBus.Instance.AddListener<CheckAvailableCurrency<T>>(this, AtCheck);
			EventBus.Instance.AddListener<UpdateCurrencyQuantity<T>>(this, AtUpdate);
			EventBus.Instance.AddListener<GetAvailableCurrency<T>>(this, AtGet);
			EventBus.Instance.AddListener<GetAvailableCurrencyByName>(this, AtGetByName);
		}

		private void AtCheck(CheckAvailableCurrency<T> e)
		{
			bool hasEnough = GetAvailable() >= e.amount;
			if (e.callback != null)
			{
				e.callback(hasEnough);
			}
		}

		private void AtUpdate(UpdateCurrencyQuantity<T> e)
		{
			Add(e.quantity, e.source);
			if (e.callback != null)
			{
				e.callback(GetAvailable());
			}
		}

		private void AtGet(GetAvailableCurrency<T> e)
		{
			e.callback(GetAvailable());
		}

		private void AtGetByName(GetAvailableCurrencyByName e)
		{
			if (e.currency == currencyName && e.callback != null)
			{
				e.callback(GetAvailable());
			}
		}

		/// <summary>
		/// The balance never drops below zero.
		/// </summary>
		protected void Add(int quantity, CurrencyUpdateSource source)
		{
			int oldQuantity = GetAvailable();
			int newQuantity = Mathf.Max(0, oldQuantity + quantity);
			MHPlayerPrefs.SetPref(PrefType.INT, quantityKey, newQuantity);
			Publish(oldQuantity, newQuantity, source);
		}

		public int GetAvailable()
		{
			int stored = (int)MHPlayerPrefs.GetPref(PrefType.INT, quantityKey, -1);
			if (stored != -1)
			{
				return stored;
			}
			MHPlayerPrefs.SetPref(PrefType.INT, quantityKey, startingQuantity);
			Publish(0, startingQuantity, CurrencyUpdateSource.StartingAmount);
			return startingQuantity;
		}

		private void Publish(int oldQuantity, int newQuantity, CurrencyUpdateSource source)
		{
			// A listener's exception is logged; the new balance stays stored.
			try
			{
				EventBus.Instance.Publish(new CurrencyQuantityHasBeenUpdated<T>(oldQuantity, newQuantity, source));
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}

using DRADAFEN;
using Jalbelio.Events;

namespace Jalbelio.Currencies
{
	/// <summary>
	/// Requests that each currency's manager answers, and what it announces when a balance changes.
	/// T is the Currency type the event is about.
	/// </summary>
	public class CurrenciesChannel : GameEvent
	{
		public delegate void UserHasCurrency(bool hasCurrency);
		public delegate void UserAvailableCurrency(int quantity);

		/// <summary>
		/// Asks whether the balance holds at least amount (one unless given).
		/// </summary>
		public class CheckAvailableCurrency<T> : CurrenciesChannel where T : Currency
		{
			public int amount = 1;
			public UserHasCurrency callback;

			public CheckAvailableCurrency()
			{
			}

			public CheckAvailableCurrency(UserHasCurrency callback)
			{
				this.callback = callback;
			}

			public CheckAvailableCurrency(int amount, UserHasCurrency callback)
			{
				this.amount = amount;
				this.callback = callback;
			}
		}

		/// <summary>
		/// Adds quantity (negative to spend); the callback gets the new balance.
		/// </summary>
		public class UpdateCurrencyQuantity<T> : CurrenciesChannel where T : Currency
		{
			public int quantity;
			public CurrencyUpdateSource source;
			public UserAvailableCurrency callback;

			public UpdateCurrencyQuantity(int delta, CurrencyUpdateSource source, UserAvailableCurrency callback = null)
			{
				this.quantity = delta;
				this.source = source;
				this.callback = callback;
			}
		}

		public class GetAvailableCurrency<T> : CurrenciesChannel where T : Currency
		{
			public UserAvailableCurrency callback;

			public GetAvailableCurrency(UserAvailableCurrency callback)
			{
				this.callback = callback;
			}
		}

		/// <summary>
		/// Answered only by the manager of that currency.
		/// </summary>
		public class GetAvailableCurrencyByName : CurrenciesChannel
		{
			public CurrencyName currency;
			public UserAvailableCurrency callback;

			public GetAvailableCurrencyByName(CurrencyName currency, UserAvailableCurrency callback)
			{
				this.currency = currency;
				this.callback = callback;
			}
		}

		public class CurrencyQuantityHasBeenUpdated<T> : CurrenciesChannel where T : Currency
		{
			public int oldValue;
			public int newValue;
			public CurrencyUpdateSource source;

			public CurrencyQuantityHasBeenUpdated(int oldValue, int newValue, CurrencyUpdateSource source)
			{
				this.oldValue = oldValue;
				this.newValue = newValue;
				this.source = source;
			}
		}

		/// <summary>
		/// A reward of the cooldown T was claimed through the package.
		/// </summary>
		public class RewardWasClaimed<T> : CurrenciesChannel
		{
			public CurrencyPackage package;

			public RewardWasClaimed(CurrencyPackage package)
			{
				this.package = package;
			}
		}
	}
}

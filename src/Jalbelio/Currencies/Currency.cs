/*
 * Marker types for each currency, used as generic arguments as in
 * UpdateCurrencyQuantity<Currency.Coins>. Each nested class hides the static GetCurrencyType with
 * its own CurrencyName.
 */
using Jalbelio.Base;
using AlraVex;

namespace Jalbelio.Currencies
{
	public class Currency : MHModel
	{
		public Currency() : base()
		{
		}

		public static CurrencyName GetCurrencyType()
		{
			return CurrencyName.None;
		}
		
		public class Magic : Currency
		{
			/// <summary>
			/// Matched by CurrencyConverterMHModule against lower-cased configuration strings.
			/// </summary>
			public const string soomlaItemId = "magic";

			/// <summary>
			/// Static and hidden with new, so the result depends on the type named in the call, not
			/// on an instance's runtime type.
			/// </summary>
			public static new CurrencyName GetCurrencyType()
			{
				return CurrencyName.Magic;
			}
		}

		public class InGameTime : Currency
		{
			public static new CurrencyName GetCurrencyType()
			{
				return CurrencyName.InGameTime;
			}
		}

		public class TournamentWithoutCooldown : Currency
		{
			public static new CurrencyName GetCurrencyType()
			{
				return CurrencyName.TournamentWithoutCooldown;
			}
		}

		public class Coins : Currency
		{
			public const string soomlaItemId = "coins";

			public static new CurrencyName GetCurrencyType()
			{
				return CurrencyName.Coins;
			}
		}

		public  class Diamonds: Currency
		{
			public const string soomlaItemId = "diamonds";

			public static new CurrencyName GetCurrencyType()
			{
				return CurrencyName.Diamonds;
			}
		}
	}
}

/*
 * A configurable module that builds a currency converter at app start from its from_currency and
 * to_currency properties. Only diamonds to magic is supported: identical names log a warning and
 * create nothing, and any other pair throws.
 */
using Jalbelio.Currencies.Converters;
using System;
using Jalbelio.Currencies;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Jalbelio.Framework.Modules
{		
	public class CurrencyConverterMHModule : MHModule
	{
		public MHModuleProperty from_currency = new MHModuleProperty("from_currency", "diamonds");
		public MHModuleProperty to_currency = new MHModuleProperty("to_currency", "magic");

		/// <summary>
		/// Defaults to 0, so unless it is configured the diamonds-to-magic converter is created
		/// with a zero rate.
		/// </summary>
		public MHModuleProperty conversion_rate = new MHModuleProperty("conversion_rate", 0f);
		public MHModuleProperty conversion_min_value = new MHModuleProperty("conversion_min_value", 10);
		
		/// <summary>
		/// Passed as a plain string to the converter's logging dictionary.
		/// </summary>
		public MHModuleProperty conversion_tracking_steps_dictionary = 
			new MHModuleProperty("conversion_tracking_steps_dictionary",
							"1,2-5,6-10,11-20,21+");

		private ICurrencyConverter currencyConverter = null;

		public CurrencyConverterMHModule()
		{
		}

		public override void AtStartApp()
		{
			// The comparison ignores case, so "Diamonds" and "diamonds" count as the same
			// currency.
			if(from_currency.AsString.ToLower() == to_currency.AsString.ToLower())
			{
				Debug.LogWarning("Cannon create converter from " + from_currency + " to " + to_currency);
				return;
			}
			// Lower-cased names are compared with the soomlaItemId constants, so "DIAMONDS"
			// matches Currency.Diamonds.
			switch(from_currency.AsString.ToLower())
			{
				case Currency.Diamonds.soomlaItemId:
					switch(to_currency.AsString.ToLower())
					{
						case Currency.Magic.soomlaItemId:
						currencyConverter = new CurrencyConverter<Currency.Diamonds, Currency.Magic>(conversion_rate.AsFloat, 
							new CurrencyConverterLoggingDictionary(conversion_tracking_steps_dictionary.AsString));
						break;
						default:
						throw new UnityException(from_currency + " not implemented in currency converter!");
					}
					break;
				default:
					throw new UnityException(from_currency + " not implemented in currency converter!");
			}
			if(currencyConverter == null)
			{
				throw new UnityException("CurrencyConverter not instantiated!");
			}
		}
	}
}

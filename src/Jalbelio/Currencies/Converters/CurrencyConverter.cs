using Jalbelio.Base;

namespace Jalbelio.Currencies.Converters
{
	/// <summary>
	/// Converts TFrom into TTo at rate units of TTo for each unit of TFrom; the logging dictionary
	/// buckets the converted amounts for tracking.
	/// </summary>
	public class CurrencyConverter<TFrom, TTo> : MHModel, ICurrencyConverter where TFrom : Currency where TTo : Currency
	{
		public readonly float rate;
		public readonly CurrencyConverterLoggingDictionary loggingDictionary;

		public CurrencyConverter(float rate, CurrencyConverterLoggingDictionary loggingDictionary) : base()
		{
			this.rate = rate;
			this.loggingDictionary = loggingDictionary;
			Log("CurrencyConverter", "Converts " + typeof(TFrom).Name + " to " + typeof(TTo).Name + " at " + rate);
		}
	}
}

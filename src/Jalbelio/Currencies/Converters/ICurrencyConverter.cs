namespace Jalbelio.Currencies.Converters
{
	/// <summary>
	/// Turns an amount of one currency into another.
	/// </summary>
	public interface ICurrencyConverter
	{
	}
}

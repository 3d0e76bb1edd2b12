using System.Collections.Generic;

namespace Jalbelio.Currencies.Converters
{
	/// <summary>
	/// The step buckets of converted amounts, from a comma-separated list such as
	/// "1,2-5,6-10,11-20,21+": each step label maps to its lowest and highest amount ("21+" has no
	/// highest).
	/// </summary>
	public class CurrencyConverterLoggingDictionary : Dictionary<string, KeyValuePair<int, int>>
	{
		public CurrencyConverterLoggingDictionary(string steps)
		{
			foreach (string step in steps.Split(','))
			{
				string label = step.Trim();
				string[] bounds = label.TrimEnd('+').Split('-');
				int lowest = int.Parse(bounds[0]);
				int highest = label.EndsWith("+") ? int.MaxValue : int.Parse(bounds[bounds.Length - 1]);
				Add(label, new KeyValuePair<int, int>(lowest, highest));
			}
		}
	}
}

using SimpleJSON;

namespace Jalbelio.SplitTests
{
	/// <summary>
	/// The values of one split-test variant.
	/// </summary>
	public class SplitTestData
	{
		private JSONClass values;

		public SplitTestData(JSONClass values)
		{
			this.values = values;
		}

		/// <summary>
		/// The variant's value for the key, or the default when the variant does not set it.
		/// </summary>
		public JSONNode GetValueFor(string key, string defaultValue)
		{
			JSONNode value = values[key];
			return value is JSONLazyCreator ? new JSONData(defaultValue) : value;
		}
	}
}

using SimpleJSON;
using Jalbelio.Base;
using Jalbelio.Events;

namespace Jalbelio.SplitTests
{
	/// <summary>
	/// The split-test variant the user is in, once the game has one: its values by key. It is
	/// provided as ProviderRequestAsync of SplitTestsManager.
	/// </summary>
	public class SplitTestsManager : MHModel
	{
		protected SplitTestData currentData;

		public SplitTestsManager(JSONClass values)
		{
			if (values != null)
			{
				currentData = new SplitTestData(values);
			}
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<SplitTestsManager>(this));
		}

		public bool HasData()
		{
			return currentData != null;
		}

		public SplitTestData GetCurrentData()
		{
			return currentData;
		}
	}
}

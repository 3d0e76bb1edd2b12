using System.Collections.Generic;
using Jalbelio.Events;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// Registers the nodes and lists the screens of each meta screen, keyed by its type name.
	/// </summary>
	public interface IScreenFlow
	{
		void Setup(Manager nav, IEventBus bus);
		Dictionary<string, MHScreen[]> GetScreens();
	}
}

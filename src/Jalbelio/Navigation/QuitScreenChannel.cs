/*
 * Groups the events that turn the back button on and off.
 */
using Jalbelio.Events;

namespace Jalbelio.Navigation
{
	public class QuitScreenChannel : GameEvent
	{
		public class EnableBackButton : QuitScreenChannel {}

		public class DisableBackButton : QuitScreenChannel {}
	}
}

using Jalbelio.Events;

namespace Jalbelio.Modals
{
	/// <summary>
	/// A modal's own bus, on which its lifecycle is published.
	/// </summary>
	public class ModalModel
	{
		public IEventBus myBus = new EventBus();
	}
}

using Jalbelio.Modals;

namespace Jalbelio.Events
{
	/// <summary>
	/// A modal's lifecycle, published on the modal's own bus in this order: attach, show, enter,
	/// in-animation finished, (click overlay, touch close), hide, exit, out-animation finished, detach.
	/// Enter and exit open their animations, as ShopModal expects: its enter drops all its listeners,
	/// then its in-animation-finished adds the ones it needs.
	/// </summary>
	public class ModalChannel : GameEvent
	{
		public class AtModalAttach : ModalChannel
		{
			public ModalViewModel modalViewModel;

			public AtModalAttach(ModalViewModel modalViewModel)
			{
				this.modalViewModel = modalViewModel;
			}
		}

		public class AtModalShow : ModalChannel {}
		public class AtModalInAnimationFinished : ModalChannel {}
		public class AtModalEnter : ModalChannel {}
		public class AtModalClickOverlay : ModalChannel {}

		public class AtModalTouchClose : ModalChannel
		{
			public bool fromBackButton;

			public AtModalTouchClose(bool fromBackButton)
			{
				this.fromBackButton = fromBackButton;
			}
		}

		public class AtModalHide : ModalChannel {}
		public class AtModalExit : ModalChannel {}
		public class AtModalOutAnimationFinished : ModalChannel {}
		public class AtModalDetach : ModalChannel {}
	}
}

using Jalbelio.Modals;

namespace Jalbelio.Events
{
	/// <summary>
	/// A modal's lifecycle, published on the modal's own bus in this order: attach, show, in-animation
	/// finished, enter, (click overlay, touch close), hide, exit, out-animation finished, detach.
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

/*
 * One handler per modal lifecycle event. ModalViewModel.Open subscribes them on the modal's own
 * bus for every implementing component in the content, inactive ones included.
 */
using Jalbelio.Events;

namespace Jalbelio.Modals
{
	/// <summary>
	/// A component of a modal's content that hears the modal's lifecycle.
	/// </summary>
	public interface IModalEventListener
	{
		void AtModalAttach(ModalChannel.AtModalAttach e);
		void AtModalShow(ModalChannel.AtModalShow e);
		void AtModalInAnimationFinished(ModalChannel.AtModalInAnimationFinished e);
		void AtModalEnter(ModalChannel.AtModalEnter e);
		void AtModalClickOverlay(ModalChannel.AtModalClickOverlay e);
		/// <summary>
		/// Gets AtModalTouchClose, published when the close button is clicked.
		/// </summary>
		void AtModalClickClose(ModalChannel.AtModalTouchClose e);
		void AtModalHide(ModalChannel.AtModalHide e);
		void AtModalExit(ModalChannel.AtModalExit e);
		void AtModalOutAnimationFinished(ModalChannel.AtModalOutAnimationFinished e);
		void AtModalDetach(ModalChannel.AtModalDetach e);
	}
}

using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Modals;

/// <summary>
/// A menu shown as a modal (the main menu, the end-game popup): a close or back tap finishes it,
/// so the flow that opened it goes on. With an extras slot it puts the extras button there.
/// </summary>
public class MenuModal : MHBehaviour, IModalEventListener
{
	ModalViewModel myModalView;
	public bool hasExtrasSlot;

	public void AtModalAttach(ModalChannel.AtModalAttach e)
	{
		myModalView = e.modalViewModel;
		if (hasExtrasSlot)
		{
			EventBus.Instance.Publish<SlotChannel.AttachPrefab>(new SlotChannel.AttachPrefab("MainMenuExtras", "ExtrasBtn", "slot_extras", null, gameObject, false));
		}
	}

	public void AtModalClickClose(ModalChannel.AtModalTouchClose e)
	{
		myModalView.Finish();
	}

	public void AtModalShow(ModalChannel.AtModalShow e) {}
	public void AtModalInAnimationFinished(ModalChannel.AtModalInAnimationFinished e) {}
	public void AtModalEnter(ModalChannel.AtModalEnter e) {}
	public void AtModalClickOverlay(ModalChannel.AtModalClickOverlay e) {}
	public void AtModalHide(ModalChannel.AtModalHide e) {}
	public void AtModalExit(ModalChannel.AtModalExit e) {}
	public void AtModalOutAnimationFinished(ModalChannel.AtModalOutAnimationFinished e) {}
	public void AtModalDetach(ModalChannel.AtModalDetach e) {}
}

using UnityEngine.EventSystems;

namespace Jalbelio.MHInput
{
	/// <summary>
	/// Payload for OnButton: the named action and the state of its button.
	/// </summary>
	public class ButtonEventData : BaseEventData {
		public ButtonState buttonState;
		public string actionName;
		public ButtonEventData(EventSystem eventSystem, ButtonState buttonState, string actionName) : base(eventSystem) {
			this.buttonState = buttonState;
			this.actionName = actionName;
		}
	}
}

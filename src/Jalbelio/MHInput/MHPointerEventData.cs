using UnityEngine.EventSystems;

namespace Jalbelio.MHInput
{
	/// <summary>
	/// The pointer event a SmarterDragAndTouch hands to its touch and drag handlers.
	/// </summary>
	public class MHPointerEventData {
		public PointerEventData pointerEventData;
		public MHPointerEventData(PointerEventData pointerEventData) {
			this.pointerEventData = pointerEventData;
		}
	}
}

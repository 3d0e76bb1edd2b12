using Jalbelio.Base;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalbelio.MHInput {

	/// <summary>
	/// Tells a tap from a drag: a click that ends no drag is a touch; a drag that ends within
	/// shortSwipeDistance of where it was pressed is a short swipe.
	/// </summary>
	public abstract class SmarterDragAndTouch : MHBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

		public float shortSwipeDistance = 30f;

		protected abstract void AtTouch (MHPointerEventData e);
		protected abstract void AtBeginDrag (MHPointerEventData e);
		protected abstract void AtDrag (MHPointerEventData e);
		protected abstract bool AtEndDrag (MHPointerEventData e, bool isShortSwipe);

		public void OnPointerClick (PointerEventData e) {
			if(!e.dragging) {
				AtTouch(new MHPointerEventData(e));
			}
		}

		public void OnBeginDrag (PointerEventData e) {
			AtBeginDrag(new MHPointerEventData(e));
		}

		public void OnDrag (PointerEventData e) {
			AtDrag(new MHPointerEventData(e));
		}

		public void OnEndDrag (PointerEventData e) {
			AtEndDrag(new MHPointerEventData(e), Vector2.Distance(e.position, e.pressPosition) < shortSwipeDistance);
		}
	}
}

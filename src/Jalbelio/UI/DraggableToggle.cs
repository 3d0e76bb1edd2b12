/*
 * Flips a boolean on a tap or at the end of a drag, then shows the new state either by firing
 * animation triggers on all children or by swapping two images. ChangeState plays a click sound
 * and raises onValueChanged, while SetValue sets the state quietly. With animation enabled,
 * further flips are ignored until AnimationFinished is called.
 */
using Jalbelio.MHInput;
using static Jalbelio.Events.SoundChannel;
using UnityEngine.UI;

namespace Jalbelio.UI {
	[System.Serializable]
	public class DraggableToggleValueChangedEvent : UnityEngine.Events.UnityEvent<bool>
	{}

	public class DraggableToggle : SmarterDragAndTouch {

		/// <summary>
		/// True from a user flip until AnimationFinished; checked only when hasAnimation is set.
		/// </summary>
		protected bool animating = false;

		public UnityEngine.UI.Image toggleImageON;
		public UnityEngine.UI.Image toggleImageOFF;

		protected bool state = true;
		public bool hasAnimation = true;

		public string toggleOnAnimationTriggerName = "ToggleON";
		public string toggleOffAnimationTriggerName = "ToggleOFF";

		public DraggableToggleValueChangedEvent onValueChanged;

		protected override void AtTouch (MHPointerEventData e) {
			ChangeState();
		}
		/// <summary>
		/// Starting or moving a drag does nothing; only the end of the drag flips the state.
		/// </summary>
		protected override void AtBeginDrag (MHPointerEventData e) {
		}
		protected override void AtDrag (MHPointerEventData e) {
		}
		protected override bool AtEndDrag (MHPointerEventData e, bool isShortSwipe) {
			ChangeState();
			return true;
		}

		protected void ChangeState() {
			// The flip is dropped, not queued, so taps made during the animation are lost.
			if(hasAnimation && animating) {
				return;
			}

			state = !state;
			eventBus.Publish(new ButtonClickSoundEvent());

			if(hasAnimation) {
				animating = true;
				string aniTriggerName = (state ? toggleOnAnimationTriggerName : toggleOffAnimationTriggerName);
				AnimationHelper.StartAllAnimationsInChildren(gameObject, aniTriggerName);
			} else {
				toggleImageON.enabled = state;
				toggleImageOFF.enabled = !state;
			}

			// Listeners run after the visuals start and receive the new state.
			if(onValueChanged != null) {
				onValueChanged.Invoke(state);
			}
		}

		public void AnimationFinished() {
			animating = false;
		}

		/// <summary>
		/// Unlike ChangeState, this plays no sound, skips onValueChanged, neither checks nor sets
		/// animating, and fires the trigger even when the value is unchanged.
		/// </summary>
		public void SetValue(bool value) {
			state = value;
			if(hasAnimation) {
				string aniTriggerName = (state ? toggleOnAnimationTriggerName : toggleOffAnimationTriggerName);
				AnimationHelper.StartAllAnimationsInChildren(gameObject, aniTriggerName);
			} else {
				toggleImageON.enabled = state;
				toggleImageOFF.enabled = !state;
			}
		}
	}

}

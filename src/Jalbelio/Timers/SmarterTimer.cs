using UnityEngine;
using DG.Tweening;
using Jalbelio.Utils;

namespace Jalbelio.Timers
{
	public class SmarterTimer : SmarterCountdown {
		protected Tween internalTween;
		protected int currentValueSeconds;

		public int startValueSeconds;
		public int endValueSeconds;
		public bool runInBackground;

		public SmarterTimer (string debugName, int? forcedTickSeconds = null) : base (debugName,forcedTickSeconds) {}


		public override void StartCount() {
			// Resetting to Waiting lets the base start guard pass.
			CurrentStatus = Status.Waiting;
			currentValueSeconds = startValueSeconds;
			base.StartCount();
		}

		public bool IsTimerFromLowToHigh () {
			return startValueSeconds < endValueSeconds;
		}

		public override void Refresh() {
			bool reachedEnd = false;
			if (IsTimerFromLowToHigh()) {
				// The clamp bounds follow the direction because Mathf.Clamp needs min ≤ max. With
				// 10 to 0 the clamp is (x, 0, 10).
				countSecondsCurrentStep = Mathf.Clamp(currentValueSeconds,startValueSeconds,endValueSeconds);
				reachedEnd = currentValueSeconds >= endValueSeconds;
			} else {
				countSecondsCurrentStep = Mathf.Clamp(currentValueSeconds,endValueSeconds,startValueSeconds);
				reachedEnd = currentValueSeconds <= endValueSeconds;
			}
			
			RecalculateDisplayPeriods();
			
			// The end is checked after the display update so the final value is shown before
			// Finished. The tween is let go, so a later StartCount builds a fresh one.
			if (reachedEnd) {
				StopCount();
				internalTween.Kill();
				internalTween = null;
				CurrentStatus = Status.Finished;
			}
		}

		protected override void restartInternalTimer() {
			StopCount();

			if (internalTween == null) {
				currentValueSeconds = startValueSeconds;
				// The tween is built once per count and moves one unit per second in either
				// direction; 10 to 0 takes 10 seconds. When runInBackground is true, timeScale is
				// ignored.
				internalTween = DOTween.To(()=>currentValueSeconds, x=>currentValueSeconds=x, endValueSeconds, 1).SetId("countdown_"+debugName+GetHashCode()).OnUpdate(()=>{
					Refresh();
				}).SetSpeedBased().SetEase(Ease.Linear).SetUpdate(runInBackground);
			}

		    internalTween.Play();
		}
		protected override void StopInternalTimer() {
			internalTween.Pause();
		}
	}
}

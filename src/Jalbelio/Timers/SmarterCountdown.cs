/*
 * Counts down countToSeconds from the real time at which StartCount ran. The remaining value is
 * recomputed from Time.realtimeSinceStartup on each refresh rather than accumulated. A looping
 * DOTween tween acts only as a repeating alarm with period secondsBetweenUpdates, and each loop
 * calls Refresh. Refresh may switch the status to Finished, then RecalculateDisplayPeriods picks
 * the period and restarts the tween when it changes.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Jalbelio.Utils;
using UnityEngine.Events;

namespace Jalbelio.Timers
{
	public class SmarterCountdown : TimeCounter, ICounter {
		public class StatusUnityEvent : UnityEvent<Status> {}
		public class StringUnityEvent : UnityEvent<SmarterCountdown> {}
		public StatusUnityEvent StatusChanged = new StatusUnityEvent();
		public StringUnityEvent StepChanged = new StringUnityEvent();

		public enum Status {Waiting, Started, Finished};

		protected Status _currentStatus; // You should not modify the value of _currentStatus but rely on set/get operations
		public Status CurrentStatus
		{
			get { return _currentStatus; }
			set
			{
				if (_currentStatus != value)
				{
					_currentStatus = value;
					StatusChanged.Invoke(_currentStatus);
				}
			}
		}

		public int countToSeconds = 86400;
		public int? forcedTickSeconds = null; //1 check every second, 60 check every 60 seconds. If its 30 and the displayed clock is 1m0s it will stay for 30 seconds before changing to 59s
		protected float secondsBetweenUpdates; //calculated seconds between refreshs (depends on display period count)

		protected float timeRealStartedCount;

		public SmarterCountdown (string debugName, int? forcedTickSeconds = null) {
			this.debugName = debugName;
			this.forcedTickSeconds = forcedTickSeconds;
		}

		public virtual void StartCount() {
			// Only a counter in Waiting can start; this class never sets the status back to
			// Waiting, so a second StartCount throws.
			if (CurrentStatus != Status.Waiting) throw new UnityException ("Try to start a new SmarterCountdown "+debugName+" , currentStatus = "+CurrentStatus);

			timeRealStartedCount = Time.realtimeSinceStartup;

			CurrentStatus = Status.Started;

			ResumeCount();
		}

		public void StopCount() {
			StopInternalTimer();
				
		}

		/// <summary>
		/// The start time is kept, so after ResumeCount the time spent paused has still been
		/// counted off.
		/// </summary>
		public void PauseCount() {
			StopInternalTimer(); //no way to Pause with idTimers
		}

		public void ResumeCount() {
			Refresh();

			restartInternalTimer();
		}

		public virtual void Refresh() {
			// With countToSeconds 60 and 12.6 s of real time elapsed, 47.4 rounds to 47; the clamp
			// keeps the result within 0..countToSeconds.
			countSecondsCurrentStep = Mathf.Clamp(Mathf.RoundToInt(countToSeconds - (Time.realtimeSinceStartup - timeRealStartedCount)), 0, countToSeconds);

			if (countSecondsCurrentStep <= 0) {
				StopCount();
				CurrentStatus = Status.Finished;
			}

			RecalculateDisplayPeriods();
		}

		protected virtual void restartInternalTimer() {
			StopCount();

			float myFloat = 0f;

			// The tweened float is unused: the tween completes every secondsBetweenUpdates seconds
			// and loops forever (-1). Its id is the same string StopInternalTimer kills.
			DOTween.To(()=>myFloat, x=>myFloat=x, 1000, secondsBetweenUpdates).SetId("countdown_"+debugName+GetHashCode()).OnStepComplete(()=>{
				Refresh();
			}).SetLoops(-1).Play();
		}
		protected virtual void StopInternalTimer() {
			DOTween.Kill("countdown_"+debugName+GetHashCode(),false);
		}

		protected void RecalculateDisplayPeriods() {
			timeSpan = TimeSpan.FromSeconds(countSecondsCurrentStep);

			var tick = 1;
			Period? lastPeriodWithValue = null;
			if (forcedTickSeconds == null) {
				foreach (var period in periodsAsReversedList) {
					if (GetValueFor(period)> 0) {
						if (lastPeriodWithValue == null) lastPeriodWithValue = period;
						// Each nonzero period within periodsDisplayCount of the first nonzero one
						// found overwrites the tick, so the last qualifying period in list order
						// decides it; Seconds gives 1.
						if (period >= lastPeriodWithValue - periodsDisplayCount) {
							if (period == Period.Seconds) tick = 1;
							else tick = periodsToSeconds[period-1];
						}
					}
				}
			} else tick = (int)forcedTickSeconds;

			// The tween is rebuilt only when the interval changes; a StepChanged fires either way.
			if (tick != secondsBetweenUpdates) {
				//Change tick rate
				secondsBetweenUpdates = tick;
				restartInternalTimer();
			}
			
			StepChanged.Invoke(this);
		}

		public override string ToString ()
		{
			return string.Format ("[SmarterCountdown: Name={0} CurrentStatus={1}]", debugName, CurrentStatus);
		}


	}
}

/*
 * Counts seconds upward from a start value with one speed-based DOTween tween that moves one unit
 * per second, created paused. The tween's start, update and complete callbacks feed Started,
 * Refresh and Finished, which keep timeSpan in step and raise OnTimeUpdate and
 * OnStopWatchFinished. Start, pause, resume and stop map onto the tween. Once the tween is
 * discarded, StartCount or RestartFromValue build a new one from the current value.
 */
using System;
using UnityEngine;
using Jalbelio.Base;
using DG.Tweening;
using Jalbelio.Utils;
using UnityEngine.Events; 
using Jalbelio;
using SQLite4Unity3d;

namespace Jalbelio.Timers
{
	public class SmarterStopwatch : TimeCounter, ICounter {
		public class TimeUpdateEvent : UnityEvent<SmarterStopwatch> { }
		public TimeUpdateEvent OnTimeUpdate = new TimeUpdateEvent();
		public UnityEvent OnStopWatchFinished = new UnityEvent();

		private Tween internalTween;

		protected int startValue;
		protected int countToSeconds;
		protected bool runInBackground;

		protected int lastKnownValue;

		public SmarterStopwatch (int startValue = 0, int countToSeconds = 0, bool runInBackground = false) {
			this.countSecondsCurrentStep = startValue;
			this.countToSeconds = countToSeconds;
			this.runInBackground = runInBackground;
			InitTween();
		}
		public SmarterStopwatch (string debugName, int startValue = 0, int countToSeconds = 0, bool runInBackground = false) {
			this.countSecondsCurrentStep = startValue;
			this.debugName = debugName;
			this.countToSeconds = countToSeconds;
			this.runInBackground = runInBackground;
			InitTween();
		}

		protected void InitTween() {
			// A countToSeconds of 0 aims the tween at int.MaxValue, leaving the count effectively
			// open-ended; with runInBackground true the tween ignores Time.timeScale.
			internalTween = DOTween.To(()=>{return countSecondsCurrentStep;},x=>{countSecondsCurrentStep=x;},(countToSeconds==0)?int.MaxValue:countToSeconds,1).SetEase (Ease.Linear).SetSpeedBased().OnStart(Started).OnUpdate(Refresh).OnComplete(Finished).SetUpdate(runInBackground);
			if (debugName != string.Empty) internalTween.id = debugName+"Tween";

			internalTween.Pause();
		}
		protected void Started ()
		{
			lastKnownValue = countSecondsCurrentStep;
			// TimeSpan normalises overflowing seconds, so 3725 gives 1 h 2 min 5 s.
			timeSpan = new TimeSpan(0,0,countSecondsCurrentStep);
			OnTimeUpdate.Invoke(this);
		}
		protected void Finished ()
		{
			// Nulling the completed tween makes a later StartCount rebuild it from the current
			// value.
			internalTween = null;
			OnStopWatchFinished.Invoke();
		}


		public void StartCount() {
			if (internalTween == null) InitTween();
			internalTween.Play();
		}

		public void StopCount() {
			if (internalTween == null) {
				Logger.Warn("SmarterStopwatch "+debugName+" trying to stop but not running!");
				return;
			}
			internalTween.Kill(false); //False to use with ID
			internalTween = null;
		}

		public void PauseCount() {
			if (internalTween == null) {
				Logger.Warn("SmarterStopwatch "+debugName+" trying to pause but not running!");
				return;
			}
			internalTween.Pause();
		}

		public void ResumeCount() {
			if (internalTween == null) {
				Logger.Warn("SmarterStopwatch "+debugName+" trying to resume but not running!");
				return;
			}
			internalTween.PlayForward();
		}

		public void Refresh() {
			// The tween updates every frame, but listeners hear only when the integer count
			// changes.
			if (countSecondsCurrentStep != lastKnownValue) {
				lastKnownValue = countSecondsCurrentStep;
				timeSpan = new TimeSpan(0,0,countSecondsCurrentStep);
				OnTimeUpdate.Invoke(this);
			}
		}

		public void RestartFromValue(int startValue) {
			if (internalTween != null) internalTween.Kill(false);
			countSecondsCurrentStep = startValue;
			InitTween();
			internalTween.Play();
		}
	}
}

using System;
using System.Collections;

/// <summary>
/// Calls back once the triggers stop: each Trigger restarts the wait of throttleTime (scaled game
/// time), and ForceFinish calls back at once if a call is waiting.
/// </summary>
public class DebounceCallback : ThrottleCallback {
	protected bool waiting;
	protected int generation;

	public DebounceCallback(Action callback, string debugName) : base(callback, debugName) {
	}

	public override void Trigger() {
		nextTime = UnityEngine.Time.time + throttleTime;
		if (waiting) {
			if (debug) this.Log(debugName, "Wait restarted (DebounceCallback)");
			return;
		}
		waiting = true;
		mono.StartCoroutine(WaitAndFire(++generation));
	}

	public void ForceFinish() {
		if (!waiting) return;
		Fire();
	}

	protected IEnumerator WaitAndFire(int wait) {
		while (wait == generation && waiting && UnityEngine.Time.time < nextTime) yield return null;
		// After a ForceFinish this wait is over: it has called back, and a later Trigger waits anew.
		if (wait == generation && waiting) Fire();
	}

	protected void Fire() {
		waiting = false;
		if (callback != null) callback();
	}
}

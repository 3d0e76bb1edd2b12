/*
 * Runs a callback at most once per throttleTime seconds of scaled game time, dropping calls in
 * between and recording whether the last call was dropped.
 */
using System;
using Jalbelio.Utils;

public class ThrottleCallback : Jalbelio.Base.MHModel {
	public float throttleTime = 1.0f;
	public bool debug;

	protected object callbackTarget;
	protected float nextTime;
	protected string debugName;
	protected Action callback;
	public bool ignoredTrigger { get; protected set; }


	public ThrottleCallback(Action callback, string debugName) {
		this.callback = callback;
		this.debugName = debugName;
		ignoredTrigger = false;
	}

	protected virtual bool SafeToFire() {
		if (UnityEngine.Time.time < nextTime) {
			if (debug) this.Log(debugName,"Ignored trigger (ThrottleCallback)");
			ignoredTrigger = true;
			return false;
		}
		// Only an accepted call moves the window: with throttleTime 1, a fire at 2.0 blocks until
		// 3.0, and ignored calls don't extend it.
		nextTime = UnityEngine.Time.time + throttleTime;
		ignoredTrigger = false;
		return true;
	}

	public virtual void Trigger() {
		if (SafeToFire() && callback != null) callback();
	}
}

// Part of the DOTween stand-in: the control of a tween (play, pause, restart, complete, kill, go to).
namespace DG.Tweening
{
	/// <summary>A null tween is ignored with a warning, as the library does.</summary>
	public static class TweenExtensions
	{
		private static bool Invalid(Tween t)
		{
			if (t == null) UnityEngine.Debug.LogWarning("DOTween: this tween is null");
			return t == null;
		}

		/// <summary>Plays a paused tween (from the next frame), in the direction it had.</summary>
		public static T Play<T>(this T t) where T : Tween
		{
			if (!Invalid(t)) t.DoPlay();
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (!Invalid(t)) t.DoPause();
			return t;
		}

		public static void PlayForward(this Tween t)
		{
			if (!Invalid(t)) t.DoPlayDirection(false);
		}

		/// <summary>Plays back towards the start, where it stops.</summary>
		public static void PlayBackwards(this Tween t)
		{
			if (!Invalid(t)) t.DoPlayDirection(true);
		}

		/// <summary>Shows the start at once and plays again from there (the delay too if includeDelay).</summary>
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
		{
			if (!Invalid(t)) t.DoRestart(includeDelay, changeDelayTo, false);
		}

		/// <summary>Jumps to the end: OnComplete fires, and the tween is killed if autoKill.</summary>
		public static void Complete(this Tween t)
		{
			if (!Invalid(t)) t.DoComplete(false);
		}

		/// <summary>As Complete; withCallbacks also fires the callbacks inside a sequence on the way.</summary>
		public static void Complete(this Tween t, bool withCallbacks)
		{
			if (!Invalid(t)) t.DoComplete(withCallbacks);
		}

		/// <summary>Stops the tween for good (after jumping to its end if complete); no callback fires after this.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (!Invalid(t)) t.DoKill(complete);
		}

		/// <summary>Shows the tween at a time (its delay left out) and pauses it, or plays it from there.</summary>
		public static void Goto(this Tween t, float to, bool andPlay = false)
		{
			if (!Invalid(t)) t.DoGoto(to, andPlay);
		}

		public static bool IsPlaying(this Tween t)
		{
			return !Invalid(t) && t.active && t.isPlaying;
		}
	}
}

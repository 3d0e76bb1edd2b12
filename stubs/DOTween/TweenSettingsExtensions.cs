// Part of the DOTween stand-in: the chained settings and callbacks of tweens.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}

		/// <summary>Loops -1 loops for ever.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		/// <summary>Unset gives the default ease, OutQuad.</summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease == Ease.Unset ? Ease.OutQuad : ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		/// <summary>The end value is added to the start value read when the tween starts.</summary>
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			t.isRelative = isRelative;
			return t;
		}

		/// <summary>The duration becomes a speed in units per second; the time is worked out when the tween starts.</summary>
		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
		{
			t.isSpeedBased = isSpeedBased;
			return t;
		}

		/// <summary>With isIndependentUpdate the tween runs on unscaled time, whatever Time.timeScale.</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		/// <summary>All update types run in the frame loop after the scripts' Update.</summary>
		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
		{
			t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		/// <summary>Fires once, when the tween first starts playing after its delay.</summary>
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		/// <summary>Fires when the tween starts playing after its delay and each time it plays again after a pause.</summary>
		public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onPlay = action;
			return t;
		}

		/// <summary>Fires each time the tween moves.</summary>
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		/// <summary>Fires at the end of each loop.</summary>
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStepComplete = action;
			return t;
		}

		/// <summary>Fires at the end of the last loop.</summary>
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		/// <summary>The tween starts at the end value (added to the current one if relative) and goes to the current value; the target jumps there at once.</summary>
		public static T From<T>(this T t, bool isRelative = false) where T : Tweener
		{
			t.SetFrom(isRelative);
			return t;
		}
	}
}

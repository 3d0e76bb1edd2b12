// Part of the DOTween stand-in: creates tweens, runs them in the frame loop and finds them by id or target.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Tweens play from their creation (unless paused) and advance once per frame, after the
	/// scripts' Update, by Time.deltaTime (Time.unscaledDeltaTime for SetUpdate(true)) times
	/// DOTween.timeScale and their own timeScale. A tween created or played during a frame only
	/// moves in a later step of the frame loop, never inside the call that starts it.
	/// </summary>
	public static class DOTween
	{
		public static float timeScale = 1f;

		static readonly List<Tween> tweens = new List<Tween>();
		static bool hooked;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new ValueTweener<float>(getter, setter, endValue, duration, v => new double[] { v }, a => (float)a[0]));
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Add(new ValueTweener<int>(getter, setter, endValue, duration, v => new double[] { v }, a => (int)System.Math.Round(a[0])));
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Add(new ValueTweener<Vector2>(getter, setter, endValue, duration, v => new double[] { v.x, v.y }, a => new Vector2((float)a[0], (float)a[1])));
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add(new ValueTweener<Vector3>(getter, setter, endValue, duration, v => new double[] { v.x, v.y, v.z }, a => new Vector3((float)a[0], (float)a[1], (float)a[2])));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Add(new ValueTweener<Color>(getter, setter, endValue, duration, v => new double[] { v.r, v.g, v.b, v.a }, a => new Color((float)a[0], (float)a[1], (float)a[2], (float)a[3])));
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		/// <summary>Kills the tweens with this id or target; returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in Find(targetOrId, null))
			{
				t.DoKill(complete);
				count++;
			}
			return count;
		}

		/// <summary>Kills every tween; returns how many.</summary>
		public static int KillAll(bool complete = false)
		{
			Tween[] all = tweens.ToArray();
			foreach (Tween t in all)
				t.DoKill(complete);
			return all.Length;
		}

		public static int Restart(object targetOrId, bool includeDelay = true, float changeDelayTo = -1)
		{
			return Restart(targetOrId, null, includeDelay, changeDelayTo);
		}

		/// <summary>Restarts the tweens with this target and id.</summary>
		public static int Restart(object target, object id, bool includeDelay = true, float changeDelayTo = -1)
		{
			List<Tween> found = Find(target, id);
			foreach (Tween t in found)
				t.DoRestart(includeDelay, changeDelayTo, false);
			return found.Count;
		}

		public static int Play(object targetOrId)
		{
			return Play(targetOrId, null);
		}

		/// <summary>Plays the tweens with this target and id that are paused.</summary>
		public static int Play(object target, object id)
		{
			int count = 0;
			foreach (Tween t in Find(target, id))
			{
				if (!t.isPlaying)
				{
					t.DoPlay();
					if (t.isPlaying) count++;
				}
			}
			return count;
		}

		// With no id: the tweens whose target or id is the object. With an id: the tweens with both.
		static List<Tween> Find(object targetOrId, object id)
		{
			List<Tween> found = new List<Tween>();
			foreach (Tween t in tweens)
			{
				if (!t.active)
					continue;
				bool match = id == null
					? ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId)
					: ReferenceEquals(t.target, targetOrId) && Equals(t.id, id);
				if (match)
					found.Add(t);
			}
			return found;
		}

		static T Add<T>(T tween) where T : Tween
		{
			if (!hooked)
			{
				hooked = true;
				UnityEngine.StandIn.Player.Updating += Update;
			}
			tweens.Add(tween);
			return tween;
		}

		internal static void Remove(Tween tween)
		{
			tweens.Remove(tween);
		}

		static void Update()
		{
			float scaled = Time.deltaTime * timeScale;
			float unscaled = Time.unscaledDeltaTime * timeScale;
			foreach (Tween t in tweens.ToArray())
				if (t.active && t.sequenceParent == null)
					t.Update(t.isIndependentUpdate ? unscaled : scaled);
		}
	}
}

// Part of the DOTween stand-in: tweeners, which move one value from a start to an end.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
	public abstract class Tweener : Tween
	{
		// Rounds the value's components to whole numbers.
		internal bool snapping;

		/// <summary>Sets new start and end values (and a duration if given) and goes back to the start.</summary>
		public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1);

		/// <summary>Turns the tween around at once: the target jumps to the end value and tweens back to where it was.</summary>
		internal abstract void SetFrom(bool relative);
	}

	/// <summary>
	/// A tweener of a value of type T. The value is handled as its components (one for a number,
	/// x/y/z for a vector, r/g/b/a for a color), so the start, end and change are plain numbers.
	/// </summary>
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, double[]> split;
		readonly Func<double[], T> join;
		T endValue;
		double[] start;
		double[] change;

		internal bool isFrom;
		// Angles in degrees: the end is moved by whole turns to be the shortest way from the start.
		internal bool shortestAngles;
		// Runs before the start value is read (for tweens that add to a rotation read there).
		internal Action beforeStartup;

		public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, double[]> split, Func<double[], T> join)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.easeType = Ease.OutQuad;
			this.split = split;
			this.join = join;
		}

		internal override void Startup()
		{
			startedUp = true;
			if (beforeStartup != null)
				beforeStartup();
			double[] current = split(getter());
			double[] end = split(endValue);
			if (isRelative)
				for (int i = 0; i < end.Length; i++)
					end[i] += current[i];
			if (isFrom)
			{
				double[] swap = current;
				current = end;
				end = swap;
			}
			start = current;
			change = new double[end.Length];
			for (int i = 0; i < end.Length; i++)
			{
				change[i] = end[i] - start[i];
				if (shortestAngles)
					change[i] = change[i] - 360 * Math.Round(change[i] / 360);
			}
			if (isSpeedBased)
			{
				double distance = 0;
				foreach (double c in change)
					distance += c * c;
				duration = duration > 0 ? (float)(Math.Sqrt(distance) / duration) : 0;
				isSpeedBased = false;
			}
		}

		internal override void ApplyAt(int loop, double loopPosition, bool innerCallbacks)
		{
			double t = duration > 0 ? loopPosition / duration : 1;
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				t = 1 - t;
			double eased = EaseMath.Evaluate(easeType, t);
			double steps = loopType == LoopType.Incremental ? loop + eased : eased;
			double[] value = new double[start.Length];
			for (int i = 0; i < value.Length; i++)
			{
				value[i] = start[i] + change[i] * steps;
				if (snapping)
					value[i] = Math.Round(value[i]);
			}
			setter(join(value));
		}

		public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1)
		{
			startedUp = true;
			start = split((T)newStartValue);
			double[] end = split((T)newEndValue);
			change = new double[end.Length];
			for (int i = 0; i < end.Length; i++)
				change[i] = end[i] - start[i];
			if (newDuration > 0)
				duration = newDuration;
			ResetPosition();
			return this;
		}

		internal override void SetFrom(bool relative)
		{
			isFrom = true;
			isRelative = relative;
			Startup();
			ApplyAt(0, 0, false);
		}
	}
}

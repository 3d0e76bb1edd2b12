// Part of the DOTween stand-in: sequences, a timeline of tweens and callbacks played as one tween.
using System.Collections.Generic;

namespace DG.Tweening
{
	/// <summary>
	/// The tweens put in a sequence leave the frame loop: the sequence moves them as its own
	/// timeline passes over their slots (a tween reads its start values when the timeline first
	/// reaches it) and fires the callbacks it passes. Loops and ease apply to the whole timeline.
	/// </summary>
	public sealed class Sequence : Tween
	{
		class Item
		{
			public float time;
			public Tween tween;
			public TweenCallback callback;
		}

		readonly List<Item> items = new List<Item>();
		float lastInsertTime;
		// Timeline position shown last; -1 before the start, so callbacks at 0 fire once.
		double shownPosition = -1;
		int shownLoop;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		/// <summary>Adds the tween at a time of the sequence; it plays alongside what is there.</summary>
		public Sequence Insert(float time, Tween tween)
		{
			DOTween.Remove(tween);
			tween.sequenceParent = this;
			tween.isPlaying = false;
			if (tween.loops < 0)
				tween.loops = 1;
			Add(new Item { time = time, tween = tween });
			lastInsertTime = time;
			if (time + tween.NestedDuration() > duration)
				duration = time + tween.NestedDuration();
			return this;
		}

		/// <summary>Adds the tween at the end of the sequence.</summary>
		public Sequence Append(Tween tween)
		{
			return Insert(duration, tween);
		}

		/// <summary>Adds the tween at the same time as the tween added last.</summary>
		public Sequence Join(Tween tween)
		{
			return Insert(lastInsertTime, tween);
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			Add(new Item { time = duration, callback = callback });
			return this;
		}

		// Keeps the items in time order; items at the same time stay in the order they were added.
		void Add(Item item)
		{
			int index = items.Count;
			while (index > 0 && items[index - 1].time > item.time)
				index--;
			items.Insert(index, item);
		}

		internal override void Startup()
		{
			startedUp = true;
		}

		internal override void ApplyAt(int loop, double loopPosition, bool innerCallbacks)
		{
			double t = duration > 0 ? loopPosition / duration : 1;
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				t = 1 - t;
			double to = EaseMath.Evaluate(easeType, t) * duration;

			if (loop > shownLoop)
			{
				// Ends the loop shown so far; a restarting loop then goes back to its start.
				bool shownYoyoBack = loopType == LoopType.Yoyo && shownLoop % 2 == 1;
				double loopEnd = shownYoyoBack ? 0 : duration;
				ShowTimeline(shownPosition, loopEnd, innerCallbacks);
				if (!active) return;
				if (loopType == LoopType.Yoyo)
					shownPosition = loopEnd;
				else
				{
					ShowTimeline(duration, 0, false);
					shownPosition = -1;
				}
			}
			shownLoop = loop;
			ShowTimeline(shownPosition, to, innerCallbacks);
			shownPosition = to;
		}

		/// <summary>Moves the timeline from one position to another, forward or back.</summary>
		void ShowTimeline(double from, double to, bool withCallbacks)
		{
			if (to >= from)
			{
				for (int i = 0; i < items.Count && active; i++)
				{
					Item item = items[i];
					if (item.time > to)
						break;
					if (item.callback != null)
					{
						if (withCallbacks && item.time > from)
							Fire(item.callback);
					}
					else if (!(from >= item.time + item.tween.NestedDuration() && item.tween.isComplete))
						item.tween.NestedGoto(to - item.time, withCallbacks);
				}
			}
			else
			{
				for (int i = items.Count - 1; i >= 0 && active; i--)
				{
					Item item = items[i];
					if (item.tween != null && item.time <= from)
						item.tween.NestedGoto(to - item.time, withCallbacks);
				}
			}
		}

		internal override void AfterRewind()
		{
			shownPosition = -1;
			shownLoop = 0;
		}

		internal override void OnKilled()
		{
			foreach (Item item in items)
				if (item.tween != null)
					item.tween.DoKill();
		}
	}
}

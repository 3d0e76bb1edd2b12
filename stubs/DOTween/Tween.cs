// Part of the DOTween stand-in: the base of tweeners and sequences, with their timing and callbacks.
using System;

namespace DG.Tweening
{
	/// <summary>
	/// A tween plays over a delay and then its loops. The frame loop advances it (see DOTween); a
	/// tween inside a Sequence is moved by that sequence only. The position counts the time played
	/// after the delay, all loops together.
	/// </summary>
	public abstract class Tween
	{
		public object id;
		public object target;
		public float timeScale = 1f;
		public bool isBackwards;

		public TweenCallback onPlay;
		public TweenCallback onPause;
		public TweenCallback onRewind;
		public TweenCallback onUpdate;
		public TweenCallback onStepComplete;
		public TweenCallback onComplete;
		public TweenCallback onKill;
		internal TweenCallback onStart;

		// Settings
		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease easeType;
		internal bool isSpeedBased;
		internal bool isRelative;
		internal bool isIndependentUpdate;
		internal bool autoKill = true;

		// State
		internal bool active = true;
		internal bool isPlaying = true;
		internal bool isComplete;
		internal Sequence sequenceParent;
		internal bool startedUp;
		bool startFired;
		bool playPending = true;
		float elapsedDelay;
		bool delayComplete;
		double position;
		int completedLoops;

		/// <summary>Reads the start values (and for speed-based tweens works out the duration).</summary>
		internal abstract void Startup();

		/// <summary>Shows the tween at a point of one loop.</summary>
		internal abstract void ApplyAt(int loop, double loopPosition, bool innerCallbacks);

		/// <summary>Called after the tween went back to its start, so it can play again from there.</summary>
		internal virtual void AfterRewind()
		{
		}

		internal double TotalDuration()
		{
			return loops < 0 ? double.PositiveInfinity : (double)duration * loops;
		}

		internal bool TargetDestroyed()
		{
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			return !ReferenceEquals(unityTarget, null) && unityTarget == null;
		}

		/// <summary>One frame of a tween that is not inside a sequence.</summary>
		internal void Update(float deltaTime)
		{
			if (!isPlaying)
				return;
			if (TargetDestroyed())
			{
				DoKill();
				return;
			}
			deltaTime *= timeScale;
			if (!delayComplete && !isBackwards)
			{
				elapsedDelay += deltaTime;
				if (elapsedDelay < delay)
					return;
				deltaTime = elapsedDelay - delay;
				elapsedDelay = delay;
				delayComplete = true;
			}
			if (!BeginPlaying(true))
				return;
			if (playPending)
			{
				playPending = false;
				Fire(onPlay);
				if (!active || !isPlaying) return;
			}
			Render(position + (isBackwards ? -deltaTime : deltaTime), true, true, true);
		}

		/// <summary>Reads the start values once and fires OnStart; false if a callback killed it.</summary>
		bool BeginPlaying(bool withCallbacks)
		{
			if (!startedUp)
				Startup();
			if (!startFired && withCallbacks)
			{
				startFired = true;
				Fire(onStart);
			}
			return active;
		}

		/// <summary>
		/// Moves to a position (clamped to the tween's length), shows it and fires what it passes:
		/// OnUpdate, OnStepComplete for each loop ended, OnComplete on reaching the end.
		/// </summary>
		internal void Render(double to, bool ownCallbacks, bool innerCallbacks, bool mayKill)
		{
			double total = TotalDuration();
			double from = position;
			to = Math.Max(0, Math.Min(to, total));
			position = to;
			int loopsBefore = completedLoops;
			bool wasComplete = isComplete;

			int loop;
			double loopPosition;
			if (to >= total)
			{
				loop = Math.Max(loops, 1) - 1;
				loopPosition = duration;
				completedLoops = Math.Max(loops, 1);
			}
			else if (duration <= 0)
			{
				loop = 0;
				loopPosition = 0;
				completedLoops = 0;
			}
			else
			{
				loop = (int)Math.Floor(to / duration);
				loopPosition = to - (double)loop * duration;
				completedLoops = loop;
			}
			isComplete = to >= total;

			ApplyAt(loop, loopPosition, innerCallbacks);
			if (!active)
				return;

			if (ownCallbacks)
			{
				Fire(onUpdate);
				if (!active) return;
				for (int i = loopsBefore; i < completedLoops && onStepComplete != null; i++)
				{
					Fire(onStepComplete);
					if (!active) return;
				}
			}

			if (isComplete && !wasComplete)
			{
				if (ownCallbacks)
				{
					Fire(onComplete);
					// The callback may have killed or restarted the tween.
					if (!active || !isComplete) return;
				}
				if (sequenceParent == null && mayKill)
				{
					isPlaying = false;
					if (autoKill) DoKill();
				}
			}
			else if (to <= 0 && from > 0 && isBackwards && sequenceParent == null && mayKill)
			{
				isPlaying = false;
				if (ownCallbacks) Fire(onRewind);
			}
		}

		/// <summary>Moves a tween that is inside a sequence to a time counted from its slot's start.</summary>
		internal void NestedGoto(double local, bool withCallbacks)
		{
			if (!active || TargetDestroyed())
				return;
			double to = local - delay;
			if (to < 0)
			{
				if (!startedUp)
					return;
				to = 0;
			}
			if (BeginPlaying(withCallbacks))
				Render(to, withCallbacks, withCallbacks, false);
		}

		/// <summary>The time a tween takes inside a sequence: its delay and its loops (an endless one counts once).</summary>
		internal float NestedDuration()
		{
			return delay + duration * Math.Max(loops, 1);
		}

		internal void DoPlay()
		{
			if (!active || isPlaying)
				return;
			if (isBackwards ? position <= 0 : isComplete)
				return;
			isPlaying = true;
			playPending = true;
		}

		internal void DoPause()
		{
			if (!active || !isPlaying)
				return;
			isPlaying = false;
			Fire(onPause);
		}

		internal void DoPlayDirection(bool backwards)
		{
			if (!active)
				return;
			isBackwards = backwards;
			DoPlay();
		}

		/// <summary>Back to the start (shown there) and playing again, with or without the delay.</summary>
		internal void DoRestart(bool includeDelay, float changeDelayTo, bool readStartAgain)
		{
			if (!active)
				return;
			if (readStartAgain)
				startedUp = false;
			else if (startedUp)
				Render(0, false, false, false);
			position = 0;
			completedLoops = 0;
			isComplete = false;
			isBackwards = false;
			AfterRewind();
			if (changeDelayTo >= 0)
				delay = changeDelayTo;
			elapsedDelay = 0;
			delayComplete = !includeDelay;
			isPlaying = true;
			playPending = true;
		}

		/// <summary>Jumps to the end. OnComplete fires; withCallbacks also fires a sequence's inner callbacks.</summary>
		internal void DoComplete(bool withCallbacks)
		{
			if (!active || loops < 0)
				return;
			delayComplete = true;
			if (BeginPlaying(true))
				Render(TotalDuration(), true, withCallbacks, true);
		}

		internal void DoKill(bool complete = false)
		{
			if (!active)
				return;
			if (complete)
			{
				DoComplete(false);
				if (!active)
					return;
			}
			active = false;
			isPlaying = false;
			DOTween.Remove(this);
			OnKilled();
			Fire(onKill);
		}

		internal virtual void OnKilled()
		{
		}

		/// <summary>Runs a callback; its exception is logged and the tween goes on.</summary>
		internal static void Fire(TweenCallback callback)
		{
			if (callback == null)
				return;
			try
			{
				callback();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
		}

		internal void DoGoto(float to, bool andPlay)
		{
			if (!active)
				return;
			delayComplete = true;
			if (!startedUp)
				Startup();
			Render(to, false, false, false);
			if (andPlay)
				DoPlay();
			else
				isPlaying = false;
		}

		/// <summary>Back to the start of the first loop without showing it (new values were set).</summary>
		internal void ResetPosition()
		{
			position = 0;
			completedLoops = 0;
			isComplete = false;
		}
	}
}

using System;
using System.Collections.Generic;
using DG.Tweening;
using Jalbelio.Base;

namespace Jalbelio.CardAnimations
{
	/// <summary>
	/// Plays one of its card animations and tells OnAnimationFinished when it is over, after
	/// releasing what it used. forcedAnimationId, unless -1, is the animation played whatever is
	/// asked.
	/// </summary>
	public abstract class CardAnimationPlayer : MHBehaviour
	{
		public int forcedAnimationId = -1;

		public event Action OnAnimationFinished;

		protected List<Tween> animationTweens = new List<Tween>();

		public abstract int AnimationCount();

		public abstract void Play();

		public abstract void Play(int index);

		public abstract void Stop();

		protected abstract void Release();

		/// <summary>
		/// Speeds the running card tweens up (2) or back (1).
		/// </summary>
		public void SetTweensTimeScale(float timeScale)
		{
			foreach (Tween tween in animationTweens)
			{
				tween.timeScale = timeScale;
			}
		}

		protected void Finished()
		{
			Release();
			if (OnAnimationFinished != null)
			{
				OnAnimationFinished();
			}
		}
	}
}

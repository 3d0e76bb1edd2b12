/*
 * Moves this object through a queue of steps, one DOTween move at a time, in world or parent-local
 * space. Each finished tween calls NextStep, which pops the next step. Once the queue is empty,
 * the callback gets true. ForceStopIfRunning clears the queue, kills the tween and passes false
 * instead. isRunning guards against starting a second run while one is active.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalbelio.Base;
using DG.Tweening;

[DisallowMultipleComponent]
public class TweenPositionAnimator : MHBehaviour
{
	BoardChannel.AtFinish callback;
	List<TweenPositionAnimatorStep> stepsRemaining;
	bool useLocalPosition;

	Tweener tween;

	public bool isRunning{get; private set;}

	public void AnimateAtPosition(TweenPositionAnimatorStep oneStep , BoardChannel.AtFinish callback, bool useLocalPosition = false)
	{
		// A second run on the same object is refused with an exception instead of being queued.
		if(isRunning==true)
			throw new UnityException ("Another Animation is already running on this object "+gameObject.name);
		
		stepsRemaining = new List<TweenPositionAnimatorStep>(){oneStep};
		this.callback = callback;
		this.useLocalPosition = useLocalPosition;
		InitAndStart ();
	}

	public void AnimateAtPosition(List<TweenPositionAnimatorStep> stepsRemaining , BoardChannel.AtFinish callback, bool useLocalPosition = false)
	{
		if(isRunning==true)
			throw new UnityException ("Another Animation is already running on this object "+gameObject.name);
		
		// The caller's list is used directly and is emptied as the steps run.
		this.stepsRemaining = stepsRemaining;
		this.callback = callback;
		this.useLocalPosition = useLocalPosition;
		InitAndStart ();
	}

	void InitAndStart()
	{
		if(useLocalPosition)
			CalculateLocalPositionBeforeStart ();
		
		NextStep ();
	}

	void CalculateLocalPositionBeforeStart()
	{
		// World targets are converted into the parent's space once, at the start, so the targets
		// do not follow a parent that moves later.
		foreach(TweenPositionAnimatorStep oneStep in stepsRemaining)
			oneStep.localPosition = gameObject.transform.parent.InverseTransformPoint (oneStep.worldPosition);
	}

	void NextStep()
	{
		isRunning = true;
		if(stepsRemaining.Count>0)
		{
			TweenPositionAnimatorStep oneStep = stepsRemaining[0];
			stepsRemaining.RemoveAt (0);

			// A zero-duration step snaps into place and recurses at once, so a queue made only of
			// such steps finishes, and calls the callback, inside the starting call.
			if(oneStep.duration == 0)
			{
				if (useLocalPosition)
					gameObject.transform.localPosition = oneStep.localPosition;
				else
					gameObject.transform.position = oneStep.worldPosition;

				NextStep ();
			}
			else 
			{
				if (useLocalPosition)
					tween = this.transform.DOLocalMove (oneStep.localPosition, oneStep.duration);
				else
					tween = this.transform.DOMove (oneStep.worldPosition, oneStep.duration);
				
				tween.SetDelay (oneStep.delay);
				tween.SetEase (oneStep.easeType);
				tween.OnComplete (NextStep);
				tween.PlayForward ();
			}
		} else {
			// The flag is cleared before the callback runs, so the callback can start a new
			// animation on this object.
			isRunning = false;
			callback (true);
		}
	}
	void OnDestroy() {
		if(tween != null) {
			tween.Kill (false);
			tween = null;
		}
	}

	/// <summary>
	/// Clears the queue and kills the current tween; by default it reports false through the
	/// callback.
	/// </summary>
	public void ForceStopIfRunning (bool callCallback = true)
	{
		if(isRunning==true)
		{
			stepsRemaining.Clear ();
			tween.Kill ();
			isRunning = false;
			
			if(callCallback)
			{
				callback (false);
			}
		}
	}
}

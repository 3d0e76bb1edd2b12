/*
 * One move target: the world position, duration, ease and delay are fixed at construction, and
 * localPosition is filled in by the animator in local mode.
 */
using UnityEngine;
using DG.Tweening;

public class TweenPositionAnimatorStep {
	
	public Vector3 localPosition;

	public Vector3 worldPosition {get; private set;}
	public float duration {get; private set;}
	public Ease easeType { get; private set; }
	public float delay { get; private set; }

	public TweenPositionAnimatorStep (Vector3 worldPosition, float duration, Ease easeType = Ease.Linear, float delay = 0)
	{
		this.worldPosition = worldPosition;
		this.duration = duration;
		this.easeType = easeType;
		this.delay = delay;
	}
}

/*
 * Shakes a RectTransform from side to side when its custom event fires. Play saves the anchored
 * position and builds a DOTween sequence of right and left moves, repeated loops times, each
 * loop_duration long, then returns home in half that time. Stop kills the sequence, restores the
 * saved position and fires onComplete. Play calls Stop first, so restarting never stacks shakes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class ShakePosition : TriggerCustom {
	
	protected Sequence runningRotateAnim;
	
	protected Vector2 oldPosition;
	protected RectTransform rectTr;
	public byte loops = 3;
	public float loop_duration = 0.03f;
	public float distancePerc = 0.05f;
	public UnityEvent onComplete;
	public UnityEvent onStart;
	
	void Start () {
		base.Start ();
		rectTr = GetComponent<RectTransform> ();
		CustomEvent.AddListener (Play);
	}
	
	public void Play()
	{
		Stop ();
		if(onStart != null)
			onStart.Invoke ();
		runningRotateAnim = DOTween.Sequence ();

		// For example, a width of 200 and a distancePerc of 0.05 give 10, so the targets are 10
		// units right and left of the saved position.
		float distance = rectTr.GetWidthFromLocalCorners() * distancePerc;
		oldPosition = rectTr.anchoredPosition;

		Vector2 direcitonRight = new Vector2(1, 0) * distance + oldPosition;
		Vector2 direcitonLeft = new Vector2(-1, 0) * distance + oldPosition;
		Log ("ShakePosition", "oldPosition" + oldPosition);
		Log ("ShakePosition", "width/distance" + rectTr.GetWidthFromLocalCorners() +"/" + distance);
		Log ("ShakePosition", "right/left" + direcitonRight + "/" + direcitonLeft);
		for(int i=0; i<loops;i++)
		{
			runningRotateAnim.Append(rectTr.DOAnchorPos(direcitonRight, loop_duration));
			runningRotateAnim.Append(rectTr.DOAnchorPos(direcitonLeft, loop_duration));
		}
		runningRotateAnim.Append(rectTr.DOAnchorPos(oldPosition, loop_duration/2));
		// Finishing runs Stop, which snaps back to the saved position and fires onComplete once.
		runningRotateAnim.OnComplete (Stop);
		runningRotateAnim.PlayForward ();
	}
	
	public void Stop()
	{
		if(runningRotateAnim != null)
		{
			runningRotateAnim.Kill ();
			runningRotateAnim = null;
			rectTr.anchoredPosition = oldPosition;
			oldPosition = Vector3.zero;

			if(onComplete != null)
				onComplete.Invoke ();
		}

	}
}

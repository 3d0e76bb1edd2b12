/*
 * Counts a Text from startValue to endValue over a fixed duration with a DOTween integer tween and
 * writes each step using numberFormat. Init caches the Text once and shows defaultValue.
 * StartCount stops any running count before it builds a new one. The tween's play and completion
 * hooks fire the UnityEvents and the child animations named by startTrigger and endTrigger.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using Jalbelio;
using Jalbelio.Base;

[DisallowMultipleComponent]
[RequireComponent(typeof(Text))]
public class CounterUIFixedDuration : MHBehaviour
{
	protected Text txt;
	
	public float duration = 2f;
	public string defaultValue = string.Empty;
	public int endValue = 100;
	public int startValue;
	public bool autoStart;
	/// <summary>
	/// For example, 42 shows as "+42", -7 as "-7" and 0 as "0".
	/// </summary>
	public string numberFormat = "+#;-#;0";
	public float delay;
	public string startTrigger = string.Empty;
	public string endTrigger = string.Empty;

	public UnityEvent OnStart;
	public UnityEvent OnComplete;

	protected Tween tween;
	protected int value;
	private bool animationSpeedUp;
	private float timeScaleSpeedUp = 1;

	void Start()
	{
		base.Start();
		Init ();
		if (autoStart) {
			StartCount ();
		}
	}

	protected void Init()
	{
		if(txt != null)
			return;

		txt = GetComponent<Text> ();
		if(txt == null)
		{
			throw new UnityException("GO"+gameObject.name+" needs a Text component for CounterUI");
		}
		txt.text = defaultValue;
	}

	public void SpeedUpAnimation(float factor)
	{
		timeScaleSpeedUp = factor;
		animationSpeedUp = true;
		if(tween != null){
			tween.timeScale = factor;
		}
	}

	public void StartCount()
	{
		Init ();
		StopCount ();

		// StopCount clears the speed-up flag when it kills an earlier tween, so the flag is still
		// set here only if SpeedUpAnimation ran while no count existed. With the flag set and
		// equal start and end values, such as 5 to 5, the count finishes at once.
		float targetDuration = (animationSpeedUp && startValue == endValue) ? 0 : duration;


		value = startValue;
		tween = DOTween.To(() => {return value;}, x => {txt.text = x.ToString (numberFormat);value = x;}, endValue, targetDuration).SetDelay (delay);
		tween.OnPlay (() => {
			OnStart.Invoke ();
			AnimationHelper.StartAllAnimationsInChildren (gameObject, startTrigger);
		});
		tween.OnStepComplete (() => {
			OnComplete.Invoke ();
			AnimationHelper.StartAllAnimationsInChildren (gameObject, endTrigger);
			// The text is rewritten with endValue so that the final display matches it exactly.
			txt.text = endValue.ToString (numberFormat);
		});
		Log ("CountUI", gameObject.name, "from", startValue.ToString(), "to", endValue.ToString());
		tween.PlayForward ();

		if(animationSpeedUp) {
			tween.timeScale = timeScaleSpeedUp;
		}
	}

	public void StopCount()
	{
		if(tween == null)
			return;

		animationSpeedUp = false;
		tween.Complete(true);
		tween.Kill (true);
		tween = null;
	}

}

/*
 * Static helpers for UI and scene animation: finding the screen center in world or canvas space,
 * fading every Graphic under an object, starting, completing or killing named DOTween, Animator
 * and custom-trigger animations across an object's children, rebuilding a DOTweenAnimation with
 * new values, and starting or stopping child particle systems. Every child search uses
 * GetComponentsInChildren, which includes the object itself and skips inactive children. The
 * id-based UpdateAnimation finds the component through GetDOTweenAnimation and hands it to the
 * overload that kills, edits and recreates its tween.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public static class AnimationHelper
{
	public static Vector3 GetWorldPositionOfCenterScreen()
	{
		// A viewport z of 0 is zero distance from the camera, so the returned point lies at the
		// camera's own depth.
		Vector3 viewportCenter = new Vector3 (.5f, .5f);
		return Camera.main.ViewportToWorldPoint (viewportCenter);
	}

	public static Vector3 GetCanvasPositionOfCenterScreen(Canvas canvas){
		RectTransform rt = canvas.GetComponent<RectTransform>();
		Vector3[] corners = new Vector3[4];
		rt.GetWorldCorners(corners);
		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 0 and
		// index 2 are opposite corners.
		Vector3 bottomLeft = corners[0];
		Vector3 topRight = corners[2];

		// For example, corners (100,50) and (900,650) give half sizes 400 and 300 and a center of
		// (500,350,0); z is always 0 here.
		float halfWidth = (topRight.x - bottomLeft.x)/2;
		float halfHeight = (topRight.y - bottomLeft.y)/2;

		Vector3 newWorldPosition = new Vector3(bottomLeft.x + halfWidth, bottomLeft.y+ halfHeight);
		return newWorldPosition;
	}

	public static void FadeCanvasObjectAndChilds(GameObject go, float toAlpha, float duration)
	{
		Graphic[] graphics = go.GetComponentsInChildren<Graphic>();
		for(int i=0; i<graphics.Length; i++)
		{
			// Passing false for ignoreTimeScale makes the fade follow Time.timeScale; the fade
			// acts on the canvas renderer's alpha, not on the Graphic's color field.
			graphics[i].CrossFadeAlpha(toAlpha, duration, false);
		}
	}

	public static void FadeCanvasObjectsAndChilds(GameObject[] gameObjects, float toAlpha, float duration)
	{
		foreach(GameObject go in gameObjects)
			FadeCanvasObjectAndChilds(go, toAlpha, duration);
	}
	public static void FadeCanvasObjectsAndChilds(IList<GameObject> gameObjects, float toAlpha, float duration)
	{
		foreach(GameObject go in gameObjects)
			FadeCanvasObjectAndChilds(go, toAlpha, duration);
	}





	/// <summary>
	/// Fires the animations keyed by name on three kinds of component in one call: active
	/// DOTweenAnimations whose id matches, Animators that define a trigger of that name, and
	/// TriggerCustom components whose ID matches.
	/// </summary>
	public static void StartAllAnimationsInChildren(GameObject go, string name)
	{
		DOTweenAnimation[] tweenAnims = go.GetComponentsInChildren<DOTweenAnimation>();
		foreach(DOTweenAnimation anim in tweenAnims)
		{
			if(anim.id == name && anim.isActive)
			{
				// The component has not built a tween yet, so DOTween restarts and plays it by
				// target object and id instead.
				if(anim.tween == null)
				{
					DOTween.Restart(anim.gameObject, name, true);
					DOTween.Play(anim.gameObject, name);
				}
				else
				{
					anim.tween.Restart(true);
					anim.tween.PlayForward ();
				}
			}
		}
		Animator[] animators = go.GetComponentsInChildren<Animator>();
		foreach(Animator anim in animators)
		{
			// Checking the parameter first skips controllers that do not define this trigger.
			if(anim.HasParameterOfType(name, AnimatorControllerParameterType.Trigger))
			{
				anim.SetTrigger(name);
			}
		}
		TriggerCustom[] customAnims = go.GetComponentsInChildren<TriggerCustom>();
		foreach(TriggerCustom anim in customAnims){
			if(anim.ID == name) {
				anim.TriggerCustomEvent ();
			}
		}
	}



	/// <summary>
	/// Only playing tweens are touched: with complete set they jump to their end values, otherwise
	/// they are killed where they stand.
	/// </summary>
	public static void KillDOTweenAnimationsInChildren(GameObject go, bool complete = true)
	{
		DOTweenAnimation[] anims = go.GetComponentsInChildren<DOTweenAnimation>();
		foreach(DOTweenAnimation anim in anims)
		{
			if(anim.tween != null && anim.tween.IsPlaying())
			{
				if(complete)
					anim.tween.Complete();
				else
					anim.tween.Kill ();
			}
		}
	}

	public static void KillDOTweenAnimationsInChildren(GameObject go, string name)
	{
		DOTweenAnimation[] anims = go.GetComponentsInChildren<DOTweenAnimation>();
		foreach(DOTweenAnimation anim in anims)
		{
			if(anim.id == name && anim.tween != null && anim.tween.IsPlaying())
			{
				anim.tween.Complete ();
			}
		}

		Animator[] animators = go.GetComponentsInChildren<Animator>();
		foreach(Animator anim in animators)
		{
			// The trigger is reset only while layer 0 is in a state of the same name, which clears
			// a pending trigger so it does not fire again.
			if(anim.GetCurrentAnimatorStateInfo (0).IsName (name) && anim.HasParameterOfType(name, AnimatorControllerParameterType.Trigger))
			{
				anim.ResetTrigger(name);
			}
		}
	}
	public static void KillDOTweenAnimationsInChildren(GameObject go, List<string> names)
	{
		DOTweenAnimation[] anims = go.GetComponentsInChildren<DOTweenAnimation>();
		foreach(DOTweenAnimation anim in anims)
		{
			if(names.Contains(anim.name) && anim.tween != null && anim.tween.IsPlaying())
			{
				anim.tween.Complete ();
			}
		}

		Animator[] animators = go.GetComponentsInChildren<Animator>();
		foreach(Animator anim in animators)
		{
			foreach(string name in names)
			{
				if(anim.GetCurrentAnimatorStateInfo (0).IsName (name) && anim.HasParameterOfType(name, AnimatorControllerParameterType.Trigger))
				{
					anim.ResetTrigger(name);
				}
			}
		}
	}

	/// <summary>
	/// Returns the first component in GetComponentsInChildren order whose id matches, or null when
	/// none does.
	/// </summary>
	public static DOTweenAnimation GetDOTweenAnimation(GameObject go, string id){
		DOTweenAnimation[] anims = go.GetComponentsInChildren<DOTweenAnimation>();
		for(int i =0; i < anims.Length; i++)
		{
			if(anims[i].id == id)
			{
				return anims[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Kills the old tween, writes the new end value, duration, ease, optional isFrom and an extra
	/// onComplete listener into the component, and then calls CreateTween. It returns false only
	/// when the end-value step throws.
	/// </summary>
	public static bool UpdateAnimation(DOTweenAnimation anim, object endValue, float duration, DG.Tweening.Ease ease, bool? isFrom = null, UnityAction onComplete = null)
	{
		// The old tween is killed and dropped before CreateTween builds a new one.
		if(anim.tween != null) {
			anim.tween.Kill();
		}
		anim.tween = null;

		try{
			if(endValue != null)
			{
				float endValueFloat;
				// Unboxing works only on a boxed float, so a boxed int or double is tried as a
				// Vector3 next; a value that is neither leaves both end values unchanged.
				if(ParseFloatTweenEndValue(endValue, out endValueFloat)) {
					anim.endValueFloat = endValueFloat;
				}else{
					Vector3 endValueV3;
					if(ParseV3TweenEndValue(endValue, out endValueV3)) {
						anim.endValueV3 = endValueV3;
					}
				}
			}
		}catch(Exception ex){
			Logger.Warn("Could not update " + anim.name + " tween. " + ex.Message);
			return false;
		}
		anim.duration = duration;
		anim.easeType = ease;

		// A null isFrom keeps the component's current setting.
		if(isFrom != null) {
			anim.isFrom = isFrom.Value;
		}

		if(onComplete != null) {
			if(anim.onComplete == null) {
				anim.onComplete = new UnityEvent();
			}
			// Each call adds one more listener, so listeners added by earlier updates stay
			// attached and also fire.
			anim.onComplete.AddListener(onComplete);
			anim.hasOnComplete = true;
		}

		anim.CreateTween();
		return true;
	}

	public static bool UpdateAnimation(GameObject go, string id, object endValue, float duration, DG.Tweening.Ease ease, bool? isFrom = null, UnityAction onComplete = null)
	{
		DOTweenAnimation anim = GetDOTweenAnimation(go, id);
		if(anim == null){
			Logger.Warn ("Could not update " + id + " tween. Tween not found!");
			return false;
		}
		return UpdateAnimation(anim, endValue, duration, ease, isFrom, onComplete);
	}

	static bool ParseFloatTweenEndValue(object endValue, out float value){
		try {
			value = (float)endValue;
			return true;
		}catch(Exception ex) {
			value = 0;
			return false;
		}
	}
	
	static bool ParseV3TweenEndValue(object endValue, out Vector3 value) {
		try {
			value = (Vector3)endValue;
			return true;
		}catch(Exception ex) {
			value = Vector3.zero;
			return false;
		}
	}

	public static void StartAllParticleSystemsInChildren(GameObject go)
	{
		ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>();
		for(int i=0; i<particles.Length; i++)
		{
			particles[i].Play();

			// The emission module is a handle, so setting enabled on this local copy still changes
			// the particle system.
			var emission = particles[i].emission;
			emission.enabled = true;
		}
	}
	public static void StopAllParticleSystemsInChildren(GameObject go)
	{
		ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>();
		for(int i=0; i<particles.Length; i++)
		{
			particles[i].Stop();

			var emission = particles[i].emission;
			emission.enabled = false;
		}
	}
}

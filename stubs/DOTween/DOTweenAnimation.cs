// Part of the DOTween stand-in: the DOTween Pro component holding one tween set up on a game object (its fields come from the prefab).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum DOTweenAnimationType
	{
		None,
		Move,
		LocalMove,
		Rotate,
		LocalRotate,
		Scale,
		Color,
		Fade
	}

	/// <summary>
	/// Builds its tween in Awake; it plays at once if autoPlay, else it waits paused. The tween's
	/// target is the game object and its id the component's id, so DOTween.Restart(gameObject, id)
	/// reaches it. Move, rotate and scale go to endValueV3; Fade goes to endValueFloat (the alpha of
	/// the object's CanvasGroup, or else of its Graphic); Color goes to endValueColor.
	/// </summary>
	public class DOTweenAnimation : MonoBehaviour
	{
		public DOTweenAnimationType animationType;
		public string id = "";
		public bool isActive = true;
		public bool autoPlay = true;
		public bool autoKill = true;
		public float duration = 1f;
		public float delay;
		public Ease easeType = Ease.OutQuad;
		public int loops = 1;
		public LoopType loopType;
		public RotateMode rotateMode;
		public bool isFrom;
		public bool isRelative;
		public bool isIndependentUpdate;
		public float endValueFloat;
		public Vector3 endValueV3;
		public Color endValueColor = Color.white;
		public bool hasOnComplete;
		public UnityEvent onComplete;

		public Tween tween;

		void Awake()
		{
			CreateTween();
		}

		void OnDestroy()
		{
			if (tween != null)
				tween.Kill();
			tween = null;
		}

		/// <summary>Builds a new tween from the fields (an inactive component builds none).</summary>
		public void CreateTween()
		{
			if (!isActive)
				return;
			Tweener t = BuildTweener();
			if (t == null)
				return;
			t.SetTarget(gameObject).SetId(id).SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType)
				.SetRelative(isRelative).SetAutoKill(autoKill).SetUpdate(isIndependentUpdate);
			if (isFrom)
				t.From(isRelative);
			if (hasOnComplete && onComplete != null)
				t.OnComplete(onComplete.Invoke);
			if (!autoPlay)
				t.Pause();
			tween = t;
		}

		/// <summary>Plays the tween again from its start (built anew if it was killed); fromHere reads the start from the current values.</summary>
		public void DORestart(bool fromHere = false)
		{
			if (tween == null || !tween.active)
				CreateTween();
			if (tween != null)
				tween.DoRestart(true, -1, fromHere && !isFrom);
		}

		Tweener BuildTweener()
		{
			switch (animationType)
			{
			case DOTweenAnimationType.Move: return transform.DOMove(endValueV3, duration);
			case DOTweenAnimationType.LocalMove: return transform.DOLocalMove(endValueV3, duration);
			case DOTweenAnimationType.Rotate: return transform.DORotate(endValueV3, duration, rotateMode);
			case DOTweenAnimationType.LocalRotate: return transform.DOLocalRotate(endValueV3, duration, rotateMode);
			case DOTweenAnimationType.Scale: return transform.DOScale(endValueV3, duration);
			case DOTweenAnimationType.Color:
				Graphic colored = GetComponent<Graphic>();
				return colored == null ? null : colored.DOColor(endValueColor, duration);
			case DOTweenAnimationType.Fade:
				CanvasGroup group = GetComponent<CanvasGroup>();
				if (group != null)
					return group.DOFade(endValueFloat, duration);
				Graphic faded = GetComponent<Graphic>();
				return faded == null ? null : faded.DOFade(endValueFloat, duration);
			default: return null;
			}
		}
	}
}

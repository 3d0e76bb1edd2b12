// Part of the DOTween stand-in: the tweens of transforms, rect transforms and UI colors, and killing them by target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// Each shortcut tweens a property of the component it is called on; that component is the
	/// tween's target, so DOTween.Kill(component) and component.DOKill() find it.
	/// </summary>
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Snap(DOTween.To(() => target.position, x => target.position = x, endValue, duration), snapping).SetTarget(target);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Snap(DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration), snapping).SetTarget(target);
		}

		/// <summary>Moves the local y only; x and z stay as they are at each step.</summary>
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Snap(DOTween.To(() => target.localPosition.y, y =>
			{
				Vector3 p = target.localPosition;
				p.y = y;
				target.localPosition = p;
			}, endValue, duration), snapping).SetTarget(target);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, false);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, true);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Snap(DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration), snapping).SetTarget(target);
		}

		/// <summary>Moves the anchored y only.</summary>
		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return Snap(DOTween.To(() => target.anchoredPosition.y, y =>
			{
				Vector2 p = target.anchoredPosition;
				p.y = y;
				target.anchoredPosition = p;
			}, endValue, duration), snapping).SetTarget(target);
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Snap(DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration), snapping).SetTarget(target);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
		}

		/// <summary>Tweens the alpha of the color only.</summary>
		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return DOTween.To(() => target.color.a, a =>
			{
				Color c = target.color;
				c.a = a;
				target.color = c;
			}, endValue, duration).SetTarget(target);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration).SetTarget(target);
		}

		/// <summary>Kills the tweens whose target is this component (completing them first if complete); returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		static Tweener Snap(Tweener t, bool snapping)
		{
			t.snapping = snapping;
			return t;
		}

		/// <summary>
		/// Fast and FastBeyond360 tween the euler angles to the end ones (Fast the shortest way
		/// round); the Add modes add the angles to the rotation read when the tween starts, around
		/// the world or the object's axes.
		/// </summary>
		static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
		{
			if (mode == RotateMode.Fast || mode == RotateMode.FastBeyond360)
			{
				ValueTweener<Vector3> euler = (ValueTweener<Vector3>)DOTween.To(
					() => local ? target.localEulerAngles : target.eulerAngles,
					x => { if (local) target.localEulerAngles = x; else target.eulerAngles = x; },
					endValue, duration);
				euler.shortestAngles = mode == RotateMode.Fast;
				return euler.SetTarget(target);
			}
			Quaternion start = Quaternion.identity;
			ValueTweener<Vector3> added = (ValueTweener<Vector3>)DOTween.To(() => Vector3.zero, x =>
			{
				Quaternion r = mode == RotateMode.LocalAxisAdd ? start * Quaternion.Euler(x) : Quaternion.Euler(x) * start;
				if (local) target.localRotation = r; else target.rotation = r;
			}, endValue, duration);
			added.beforeStartup = () => start = local ? target.localRotation : target.rotation;
			return added.SetTarget(target);
		}
	}
}

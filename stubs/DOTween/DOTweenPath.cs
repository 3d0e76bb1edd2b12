// Part of the DOTween stand-in: the DOTween Pro component moving its object along a path of waypoints (its fields come from the prefab).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Builds its tween in Awake: from where the object is, through the waypoints (world or local
	/// positions) along straight lines at an even speed. It plays at once if autoPlay.
	/// </summary>
	public class DOTweenPath : MonoBehaviour
	{
		public string id = "";
		public float duration = 1f;
		public float delay;
		public Ease easeType = Ease.OutQuad;
		public int loops = 1;
		public LoopType loopType;
		public bool isLocal;
		public bool autoPlay = true;
		public bool autoKill = true;
		public List<Vector3> wps = new List<Vector3>();

		Tween tween;

		void Awake()
		{
			List<Vector3> points = new List<Vector3> { isLocal ? transform.localPosition : transform.position };
			points.AddRange(wps);
			float length = 0;
			for (int i = 1; i < points.Count; i++)
				length += Vector3.Distance(points[i - 1], points[i]);

			tween = DOTween.To(() => 0f, d =>
			{
				Vector3 p = PointAt(points, d);
				if (isLocal) transform.localPosition = p; else transform.position = p;
			}, length, duration)
				.SetTarget(gameObject).SetId(id).SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(autoKill);
			if (!autoPlay)
				tween.Pause();
		}

		void OnDestroy()
		{
			if (tween != null)
				tween.Kill();
			tween = null;
		}

		public Tween GetTween()
		{
			return tween;
		}

		// The point at a distance along the path.
		static Vector3 PointAt(List<Vector3> points, float distance)
		{
			for (int i = 1; i < points.Count; i++)
			{
				float segment = Vector3.Distance(points[i - 1], points[i]);
				if (distance <= segment && segment > 0)
					return Vector3.Lerp(points[i - 1], points[i], distance / segment);
				distance -= segment;
			}
			return points[points.Count - 1];
		}
	}
}

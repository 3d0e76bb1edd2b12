using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells swipes from taps: a touch that ends at least minDistance from where it began is a swipe
/// in its main direction.
/// </summary>
public class SwipeManager
{
	public float minDistance = 50f;

	private Dictionary<int, Vector2> startPositions = new Dictionary<int, Vector2>();

	/// <summary>
	/// Follows a touch; None unless the touch has just ended as a swipe.
	/// </summary>
	public MoveDirection Track(Touch touch)
	{
		if (touch.phase == TouchPhase.Began)
		{
			startPositions[touch.fingerId] = touch.position;
			return MoveDirection.None;
		}
		Vector2 start;
		if ((touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) || !startPositions.TryGetValue(touch.fingerId, out start))
		{
			return MoveDirection.None;
		}
		startPositions.Remove(touch.fingerId);
		Vector2 delta = touch.position - start;
		if (touch.phase == TouchPhase.Canceled || delta.magnitude < minDistance)
		{
			return MoveDirection.None;
		}
		if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
		{
			return delta.x > 0 ? MoveDirection.Right : MoveDirection.Left;
		}
		return delta.y > 0 ? MoveDirection.Up : MoveDirection.Down;
	}
}

/*
 * Checks TweenPositionAnimator against game time advanced by Run: a zero-length step applies at
 * once, starting again while running throws, finishing calls back true, the local-position mode
 * follows a moved parent, and a forced stop calls back false and freezes the card.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TweenPositionAnimatorTests : GameTest
{
	[Fact]
	public void AnimatorMovesThroughItsStepsAndCallsBack()
	{
		var parent = new GameObject("Layer");
		// With the parent at x 100, the card reaching x 110 shows step targets are world
		// positions.
		parent.transform.position = new Vector3(100, 0, 0);
		var card = new GameObject("Card");
		card.transform.SetParent(parent.transform);
		var animator = card.AddComponent<TweenPositionAnimator>();
		var results = new List<bool>();
		var steps = new List<TweenPositionAnimatorStep>
		{
			new TweenPositionAnimatorStep(new Vector3(110, 0, 0), 0),
			new TweenPositionAnimatorStep(new Vector3(110, 40, 0), 1f)
		};

		animator.AnimateAtPosition(steps, ok => results.Add(ok));
		Assert.Equal(new Vector3(110, 0, 0), card.transform.position);
		Assert.Throws<UnityException>(() => animator.AnimateAtPosition(steps, ok => results.Add(ok)));
		Run(0.5f);
		// Halfway through the 1 s step from y 0 to 40, y only has to be between 10 and 30, not
		// exactly 20.
		Assert.InRange(card.transform.position.y, 10f, 30f);
		Run(0.6f);
		Assert.Equal(new Vector3(110, 40, 0), card.transform.position);
		Assert.Equal(new[] { true }, results);
		Assert.False(animator.isRunning);

		// With true, the target is held relative to the parent: (100,0,0) was local zero, and
		// after the parent moves to 200 the card still ends at local zero.
		animator.AnimateAtPosition(new TweenPositionAnimatorStep(new Vector3(100, 0, 0), 1f), ok => results.Add(ok), true);
		parent.transform.position = new Vector3(200, 0, 0);
		Run(1.1f);
		Assert.Equal(Vector3.zero, card.transform.localPosition);

		animator.AnimateAtPosition(new TweenPositionAnimatorStep(new Vector3(0, 0, 0), 1f), ok => results.Add(ok));
		Run(0.5f);
		animator.ForceStopIfRunning();
		Vector3 stopped = card.transform.position;
		Run(1f);
		Assert.Equal(stopped, card.transform.position);
		// The forced stop gives the third callback false.
		Assert.Equal(new[] { true, true, false }, results);
	}
}

/*
 * Tests weighted random picks by seed, a throttle that drops triggers inside a time window, and
 * how a string pair list becomes a dictionary.
 */
using System.Collections.Generic;
using Xunit;

public class UtilsTests : GameTest
{
	private class Weighted : IWeight
	{
		/// <summary>
		/// An item whose weight is 0 must never be picked.
		/// </summary>
		public int weight;
		public int GetWeight() { return weight; }
	}

	[Fact]
	public void WeightUtilsPicksByWeightAndASeedRepeatsThePick()
	{
		var none = new Weighted { weight = 0 };
		var list = new List<IWeight> { none, new Weighted { weight = 2 }, new Weighted { weight = 3 } };
		var picks = new HashSet<IWeight>();
		for (int seed = 1; seed <= 40; seed++)
		{
			IWeight pick = WeightUtils.GetRandomBasedOnWeight(list, seed);
			Assert.Same(pick, WeightUtils.GetRandomBasedOnWeight(list, seed));
			picks.Add(pick);
		}
		// Across 40 seeds both positive weights come up and the zero weight never does.
		Assert.Equal(2, picks.Count);
		Assert.DoesNotContain(none, picks);
		// When every weight is 0 the pick is null; this call passes no seed.
		Assert.Null(WeightUtils.GetRandomBasedOnWeight(new List<IWeight> { none }));
	}

	[Fact]
	public void ThrottleDropsTriggersInsideItsWindowOfGameTime()
	{
		int fired = 0;
		var throttle = new ThrottleCallback(() => fired++, "test");
		// With a 0.5 s window, triggers at 0 s and 0.6 s fire and the one at 0.3 s is dropped,
		// giving 2.
		throttle.throttleTime = 0.5f;

		throttle.Trigger();
		Run(0.3f);
		throttle.Trigger();
		Assert.True(throttle.ignoredTrigger);
		Run(0.3f);
		throttle.Trigger();

		Assert.Equal(2, fired);
		Assert.False(throttle.ignoredTrigger);
	}

	[Fact]
	public void StringPairListKeepsTheLastValueOfAKey()
	{
		var list = UnityEngine.ScriptableObject.CreateInstance<StringPairList>();
		list.storedData = new List<StringPair> {
			new StringPair { key = "a", value = "1" }, new StringPair { key = "b", value = "2" }, new StringPair { key = "a", value = "3" } };

		// Key "a" appears twice, and the later value "3" is the one kept.
		var dict = list.GetAsDictionary();

		Assert.Equal(2, dict.Count);
		Assert.Equal("3", dict["a"]);
		Assert.Equal("2", dict["b"]);
	}
}

/*
 * Picks one item at random, with a chance proportional to its weight; a seed can make the draw
 * repeatable.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeightUtils
{
    // One generator for every call, so calls in quick succession reseed differently.
    private static System.Random randGen = new System.Random();

    public static IWeight GetRandomBasedOnWeight(List<IWeight> list, int seed = 0)
    {
        int startRangeIt = 0;
        Dictionary<IWeight, int[]> map = new Dictionary<IWeight, int[]>();
        foreach (var weight in list)
        {
            if(weight.GetWeight() > 0)
            {
                // Each positive weight gets a half-open range, e.g. weights 3, 0, 5 give [0,3) and
                // [3,8) with a total of 8, and the zero weight is skipped.
                map[weight] = new int[] { startRangeIt, startRangeIt + weight.GetWeight() };
                startRangeIt += weight.GetWeight();
            }
            else
            {
                Logger.Warn("Ignoring " + weight.ToString() + " because no weight");
            }
        }

        // A positive seed fixes Unity's global random state for this one draw; the state is then
        // reseeded from randGen so that later draws do not depend on that seed.
        if (seed > 0)
        {
            Random.seed = seed;
        }
        int rndRelativeValue = Random.Range(0, startRangeIt);
        Random.seed = randGen.Next();

        foreach (var item in map.Keys)
        {
            if (map[item][0] <= rndRelativeValue && rndRelativeValue < map[item][1])
            {
                return item;
            }
        }
        // Reached, for example, when no weight is positive: no range exists, so null is returned.
        Debug.LogError("GetRandomBasedOnWeight algorithm is flawed or weights are wrong");
        return null;
    }
}

using System;
using UnityEngine;

/// <summary>
/// The tower's score multiplier: a round's points count round times, up to max_multiplier.
/// </summary>
[Serializable]
public class TowerScoreMHModule : MHModule
{
	public MHModuleProperty max_multiplier = new MHModuleProperty("max_multiplier", 10);

	/// <summary>
	/// Round 3 counts x3; from max_multiplier on every round counts the same.
	/// </summary>
	public int GetMultiplier(int round)
	{
		return Mathf.Clamp(round, 1, max_multiplier.AsInt);
	}
}

/*
 * Creates a `LeaderboardManager` when the app starts and keeps it in a private field of this
 * module.
 */
using System;
using Jalbelio;
using UnityEngine;
using Jalbelio.Leaderboard;

[Serializable]
public class LeaderboardManagerMHModule : MHModule
{
	LeaderboardManager leaderboardManager;

	public override void AtStartApp()
	{
		leaderboardManager = new LeaderboardManager();
		if(leaderboardManager == null)
		{
			throw new UnityException("Could not create LeaderboardManager!");
		}
	}
}

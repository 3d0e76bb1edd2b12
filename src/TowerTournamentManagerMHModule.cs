/*
 * When the app starts, creates the tower tournament manager, the player storage and the
 * leaderboard manager, and keeps references to them in fields; the manager publishes itself from
 * its constructor.
 */
using System;
using Jalbelio.Leaderboard;
using Jalbelio.Tower;

[Serializable]
public class TowerTournamentManagerMHModule : BaseTournamentManagerMHModule
{
	TowerTournamentManager tournamentManager;
	PlayerStorageTowerCacheAndCIL storageManager;
	TowerLeaderboardManager ldb;

	public override void AtStartApp()
	{
		tournamentManager = new TowerTournamentManager();
		storageManager = new PlayerStorageTowerCacheAndCIL();
		ldb = new TowerLeaderboardManager();
	}
}

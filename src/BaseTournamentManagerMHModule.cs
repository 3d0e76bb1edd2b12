using System;
using AlraVex;

/// <summary>
/// The build's tournament mode. This base module runs the classic tournament; the single-player
/// and tower modules override AtStartApp with their own manager.
/// </summary>
[Serializable]
public class BaseTournamentManagerMHModule : MHModule
{
	TournamentManager tournamentManager;

	public override void AtStartApp()
	{
		tournamentManager = new TournamentManager();
	}
}

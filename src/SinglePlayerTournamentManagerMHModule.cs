/*
 * Creates the single-player tournament manager when the app starts; its constructor registers its
 * listeners and publishes it as provider, and this field keeps a reference to it.
 */
using System;
using Jalbelio.SinglePlayer;

[Serializable]
public class SinglePlayerTournamentManagerMHModule : BaseTournamentManagerMHModule
{
	SinglePlayerTournamentManager tournamentManager;

	public override void AtStartApp()
	{
		tournamentManager = new SinglePlayerTournamentManager();

		if (tournamentManager == null)
		{
			throw new UnityEngine.UnityException("Cound not create instance of SinglePlayerTournamentManager!");
		}
	}
}

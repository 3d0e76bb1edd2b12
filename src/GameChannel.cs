using System.Collections.Generic;
using Jalbelio.Events;
using AlraVex;

/// <summary>
/// Game-wide events on the global bus: a game's start and stop.
/// </summary>
public class GameChannel : GameEvent
{
	/// <summary>
	/// The local player's board bus and every player of the game, the local one included.
	/// </summary>
	public class StartGame : GameChannel
	{
		public IEventBus boardBus { get; private set; }
		public List<Player> players { get; private set; }

		public StartGame(IEventBus boardBus, List<Player> players)
		{
			this.boardBus = boardBus;
			this.players = players;
		}
	}

	public class StopGame : GameChannel {}
}

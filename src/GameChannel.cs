using System.Collections.Generic;
using Jalbelio.Events;
using AlraVex;

/// <summary>
/// Game-wide events on the global bus: a game's start, pause, end and stop.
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

	/// <summary>
	/// A new single-player game was asked for; a redeal plays the same shuffle again.
	/// </summary>
	public class NewGameSinglePlayerPressed : GameChannel
	{
		public bool isRedeal { get; private set; }

		public NewGameSinglePlayerPressed(bool isRedeal)
		{
			this.isRedeal = isRedeal;
		}
	}

	public class PauseGame : GameChannel {}

	public class ResumeGame : GameChannel {}

	/// <summary>
	/// The game screen is on top again after the screens opened over it are gone.
	/// </summary>
	public class GameModalResumed : GameChannel {}

	/// <summary>
	/// The local player's game is over, with its result.
	/// </summary>
	public class TheGameHasFinished : GameChannel
	{
		public IEndGameResult gameResult { get; private set; }

		public TheGameHasFinished(IEndGameResult gameResult)
		{
			this.gameResult = gameResult;
		}
	}

	/// <summary>
	/// Published just before StopGame, while the views of the game are still there.
	/// </summary>
	public class BeforeStopGame : GameChannel {}

	/// <summary>
	/// The local player's board is dealt and its views are built (for test scripts).
	/// </summary>
	public class BoardReadyTest : GameChannel
	{
		public SolitaireBoardModel board { get; private set; }

		public BoardReadyTest(SolitaireBoardModel board)
		{
			this.board = board;
		}
	}
}

namespace AlraVex
{
	/// <summary>
	/// The game played in the game modal, provided as ProviderRequestAsync of Game from its start:
	/// the view of the local player's board.
	/// </summary>
	public class Game
	{
		public SolitaireBoardViewModel userSolitaireBoardViewModel { get; private set; }

		public Game(SolitaireBoardViewModel userSolitaireBoardViewModel)
		{
			this.userSolitaireBoardViewModel = userSolitaireBoardViewModel;
		}
	}
}

using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// When the player turns the discard pile back over, the first card is drawn at once, so one
	/// tap on the empty draw pile both resets and draws.
	/// </summary>
	public class DeckDrawAfterReset : MHBehaviour
	{
		private SolitaireBoardModel board;

		public void AttachBoard(SolitaireBoardKlondikeVM boardViewModel)
		{
			board = boardViewModel.getModel();
			board.myBus.AddListener<BoardChannel.DeckReset>(this, AtDeckReset);
			EventBus.Instance.AddListener<GameChannel.StopGame>(this, AtStopGame);
		}

		private void AtDeckReset(BoardChannel.DeckReset e)
		{
			Card top = board.pileDraw.GetLastCard();
			if (e.moveCardSource == BoardChannel.MoveCardSource.PLAYER_INPUT && top != null && board.pileDiscard.GetCardsCount() == 0)
			{
				board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPileWithAnimation(top, board.pileDraw, board.pileDiscard, BoardChannel.MoveCardSource.PLAYER_INPUT));
			}
		}

		private void AtStopGame(GameChannel.StopGame e)
		{
			board.myBus.RemoveAllListeners(this);
			EventBus.Instance.RemoveAllListeners(this);
		}
	}
}

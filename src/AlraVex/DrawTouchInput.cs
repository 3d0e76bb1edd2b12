using UnityEngine.EventSystems;
using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// A tap on the draw pile turns its top card onto the discard pile, or, with the draw pile
	/// empty, turns the discard pile back over.
	/// </summary>
	public class DrawTouchInput : MHBehaviour, IPointerClickHandler
	{
		public SolitaireBoardKlondikeVM boardViewModel;
		public CardPileViewModel pileViewModel;

		public void OnPointerClick(PointerEventData e)
		{
			if (boardViewModel == null || boardViewModel.touchCardBlockers > 0)
			{
				return;
			}
			SolitaireBoardModel board = boardViewModel.getModel();
			Card top = board.pileDraw.GetLastCard();
			if (top != null)
			{
				if (!top.hasViewInTransit)
				{
					board.myBus.Publish(new BoardChannel.TouchCard(top));
					board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPileWithAnimation(top, board.pileDraw, board.pileDiscard, BoardChannel.MoveCardSource.PLAYER_INPUT));
				}
			}
			else if (board.pileDiscard.GetCardsCount() > 0)
			{
				board.myBus.Publish(new BoardChannel.DeckReset(BoardChannel.MoveCardSource.PLAYER_INPUT, true));
			}
		}
	}
}

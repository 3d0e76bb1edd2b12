using System.Collections.Generic;
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// Plays the local board's animated moves: the card views leave their pile for a moving pile,
	/// which flies to the place the cards take on the destination pile; on landing the move is made
	/// on the board, which accepts it or sends the views back. A flight to a foundation is told on
	/// the board's bus when it starts and when it has landed.
	/// </summary>
	public class SolitaireBoardPileAnimator : MHBehaviour
	{
		public float moveDuration = 0.3f;

		public IEventBus solitaireBoardBus;
		public SolitaireBoardKlondikeVM boardViewModel;

		private List<Tween> flights = new List<Tween>();

		public void Init()
		{
			solitaireBoardBus.AddListener<BoardChannel.MoveCardsFromPileToPileWithAnimation>(this, AtMoveCardsWithAnimation);
			EventBus.Instance.AddListener<GameChannel.BeforeStopGame>(this, AtBeforeStopGame);
		}

		public void AtMoveCardsWithAnimation(BoardChannel.MoveCardsFromPileToPileWithAnimation e)
		{
			SolitaireBoardModel board = boardViewModel.getModel();
			MovingPileModel movingPile = e.useReservedMovingPile ?? board.GetFirstFreeMovingPile(true);
			if (movingPile == null)
			{
				Land(e);
				return;
			}

			List<CardViewModel> views = new List<CardViewModel>();
			foreach (Card card in e.sentCards)
			{
				views.Add(boardViewModel.cardModelToViewModel[card]);
			}
			CardPileViewModel movingView = boardViewModel.pileModelToViewModel[movingPile];
			// A reserved pile was already put where its flight starts.
			if (e.useReservedMovingPile == null)
			{
				movingView.transform.position = views[0].transform.position;
			}
			solitaireBoardBus.Publish(new BoardChannel.MoveCardsFromPileToPileStart(e.sentCards, e.fromPile, e.toPile));
			foreach (Card card in e.sentCards)
			{
				card.hasViewInTransit = true;
			}
			boardViewModel.pileModelToViewModel[e.fromPile].RemoveCardViews(views);
			movingView.canArrangeCards = true;
			movingView.AddCardViews(views);

			solitaireBoardBus.Publish(new BoardChannel.MovingPileAnimateTo());
			bool toFoundation = e.toPile.pileType == CardPileType.Foundation;
			if (toFoundation)
			{
				solitaireBoardBus.Publish(new BoardChannel.SendToFoundationAnimationStarted());
			}
			Tween flight = null;
			flight = movingView.transform.DOMove(boardViewModel.pileModelToViewModel[e.toPile].GetNextVisibleCardPosition(), moveDuration)
				.SetEase(Ease.OutQuad)
				.OnComplete(() => {
					flights.Remove(flight);
					movingView.RemoveCardViews(views);
					boardViewModel.pileModelToViewModel[e.fromPile].AddCardViews(views);
					Land(e, toFoundation);
				});
			flights.Add(flight);
		}

		/// <summary>
		/// The move is made on the board, a flight to a foundation has landed, and the callback
		/// learns whether the cards got there.
		/// </summary>
		private void Land(BoardChannel.MoveCardsFromPileToPileWithAnimation e, bool flewToFoundation = false)
		{
			SolitaireBoardModel board = boardViewModel.getModel();
			foreach (Card card in e.sentCards)
			{
				card.hasViewInTransit = false;
			}
			board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(e.sentCards, e.fromPile, e.toPile, e.moveCardSource, false, false, e.canUndo));
			bool moved = board.cardModelToPileModel[e.sentCards[0]] == e.toPile;
			if (!moved)
			{
				solitaireBoardBus.Publish(new BoardChannel.TouchCardFailed(e.sentCards[0]));
			}
			if (flewToFoundation)
			{
				solitaireBoardBus.Publish(new BoardChannel.SendToFoundationAnimationFinished());
			}
			if (e.callback != null)
			{
				e.callback(moved);
			}
		}

		private void AtBeforeStopGame(GameChannel.BeforeStopGame e)
		{
			foreach (Tween flight in flights)
			{
				flight.Kill();
			}
			flights.Clear();
			solitaireBoardBus.RemoveAllListeners(this);
			EventBus.Instance.RemoveAllListeners(this);
		}
	}
}

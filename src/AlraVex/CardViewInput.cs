using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// Turns taps and drags on a card view into moves on its board's bus. A tap sends the card,
	/// with the cards above it, to the first pile that takes it, foundations first; a tap on the
	/// draw pile draws. A drag carries the cards under the finger with a shadow and drops them on
	/// the pile they are over; a drop the rules refuse, or on no pile, sends them back.
	/// </summary>
	public class CardViewInput : MHBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		private const float GO_BACK_DURATION = 0.2f;

		public IEventBus solitaireBoardBus;
		public SolitaireBoardKlondikeVM boardViewModel;

		private List<Card> draggedCards;
		private List<CardViewModel> draggedViews;
		private List<Vector3> dragOffsets;
		private CardPileModel dragFromPile;

		private Card GetCard()
		{
			return GetComponent<CardViewModel>().GetCard();
		}

		private bool CanTouch()
		{
			return boardViewModel != null && boardViewModel.touchCardBlockers == 0 && GetCard() != null && !GetCard().hasViewInTransit;
		}

		public void OnPointerClick(PointerEventData e)
		{
			if (e.dragging || !CanTouch())
			{
				return;
			}
			SolitaireBoardModel board = boardViewModel.getModel();
			Card card = GetCard();
			CardPileModel fromPile = board.cardModelToPileModel[card];
			if (fromPile.pileType == CardPileType.Deck_Draw)
			{
				boardViewModel.pileDrawView.GetComponent<DrawTouchInput>().OnPointerClick(e);
				return;
			}
			solitaireBoardBus.Publish(new BoardChannel.TouchCard(card));
			List<Card> cards = CardsFrom(card, fromPile);
			CardPileModel toPile = FindPileFor(cards, fromPile);
			if (toPile == null)
			{
				solitaireBoardBus.Publish(new BoardChannel.TouchCardFailed(card));
				return;
			}
			solitaireBoardBus.Publish(new BoardChannel.MoveCardsFromPileToPileWithAnimation(cards, fromPile, toPile, BoardChannel.MoveCardSource.PLAYER_INPUT));
		}

		public void OnBeginDrag(PointerEventData e)
		{
			draggedCards = null;
			if (!CanTouch())
			{
				return;
			}
			SolitaireBoardModel board = boardViewModel.getModel();
			Card card = GetCard();
			CardPileModel fromPile = board.cardModelToPileModel[card];
			if (fromPile.pileType == CardPileType.Deck_Draw || !board.cardRules.CardCanBeMovedFrom(card, fromPile))
			{
				return;
			}
			solitaireBoardBus.Publish(new BoardChannel.TouchCard(card));
			dragFromPile = fromPile;
			draggedCards = CardsFrom(card, fromPile);
			draggedViews = new List<CardViewModel>();
			dragOffsets = new List<Vector3>();
			Vector3 pointer = PointerPosition(e);
			foreach (Card dragged in draggedCards)
			{
				CardViewModel view = boardViewModel.cardModelToViewModel[dragged];
				view.transform.SetAsLastSibling();
				draggedViews.Add(view);
				dragOffsets.Add(view.transform.position - pointer);
			}
			solitaireBoardBus.Publish(new SolitaireBoardCardShadowsChannel.AddShadow(card, DraggedBounds(), transform));
		}

		public void OnDrag(PointerEventData e)
		{
			if (draggedCards == null)
			{
				return;
			}
			Vector3 pointer = PointerPosition(e);
			for (int i = 0; i < draggedViews.Count; i++)
			{
				draggedViews[i].transform.position = pointer + dragOffsets[i];
			}
		}

		public void OnEndDrag(PointerEventData e)
		{
			if (draggedCards == null)
			{
				return;
			}
			List<Card> cards = draggedCards;
			draggedCards = null;
			solitaireBoardBus.Publish(new SolitaireBoardCardShadowsChannel.RemoveShadow(cards[0]));

			SolitaireBoardModel board = boardViewModel.getModel();
			CardPileModel toPile = PileUnder(transform.position);
			if (toPile != null && board.cardRules.CanAddCards(cards, toPile, dragFromPile))
			{
				solitaireBoardBus.Publish(new BoardChannel.MoveCardsFromPileToPileWithAnimation(cards, dragFromPile, toPile, BoardChannel.MoveCardSource.PLAYER_INPUT));
				return;
			}
			if (toPile != null)
			{
				solitaireBoardBus.Publish(new BoardChannel.TouchCardFailed(cards[0]));
			}
			GoBack();
		}

		/// <summary>
		/// The card and the cards lying on it.
		/// </summary>
		private static List<Card> CardsFrom(Card card, CardPileModel pile)
		{
			int index = pile.cards.IndexOf(card);
			return pile.cards.GetRange(index, pile.cards.Count - index);
		}

		private CardPileModel FindPileFor(List<Card> cards, CardPileModel fromPile)
		{
			SolitaireBoardModel board = boardViewModel.getModel();
			if (!board.cardRules.CardCanBeMovedFrom(cards[0], fromPile))
			{
				return null;
			}
			List<CardPileModel> candidates = new List<CardPileModel>(board.pileFoundations.Values);
			candidates.AddRange(board.pilesTableau);
			foreach (CardPileModel pile in candidates)
			{
				if (pile != fromPile && board.cardRules.CanAddCards(cards, pile, fromPile))
				{
					return pile;
				}
			}
			return null;
		}

		/// <summary>
		/// The foundation or tableau pile, other than the one dragged from, whose next card place is
		/// nearest to the position and less than a card's size away from it.
		/// </summary>
		private CardPileModel PileUnder(Vector3 position)
		{
			Vector2 size = GetComponent<RectTransform>().sizeDelta;
			Vector3 scale = transform.lossyScale;
			CardPileModel found = null;
			float nearest = float.MaxValue;
			foreach (CardPileViewModel pileView in boardViewModel.pileModelToViewModel.Values)
			{
				CardPileModel pile = pileView.GetModel();
				if (pile == dragFromPile || (pile.pileType != CardPileType.Foundation && pile.pileType != CardPileType.Pile))
				{
					continue;
				}
				Vector3 place = pileView.GetNextVisibleCardPosition();
				float dx = Mathf.Abs(place.x - position.x);
				float dy = Mathf.Abs(place.y - position.y);
				if (dx < size.x * scale.x && dy < size.y * scale.y && dx + dy < nearest)
				{
					nearest = dx + dy;
					found = pile;
				}
			}
			return found;
		}

		/// <summary>
		/// The dragged views slide back to their places in their pile.
		/// </summary>
		private void GoBack()
		{
			List<Vector3> dropped = new List<Vector3>();
			foreach (CardViewModel view in draggedViews)
			{
				dropped.Add(view.transform.localPosition);
			}
			boardViewModel.pileModelToViewModel[dragFromPile].ForceArrangeCards();
			for (int i = 0; i < draggedViews.Count; i++)
			{
				Vector3 place = draggedViews[i].transform.localPosition;
				draggedViews[i].transform.localPosition = dropped[i];
				draggedViews[i].transform.DOLocalMove(place, GO_BACK_DURATION);
			}
		}

		private Bounds DraggedBounds()
		{
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue);
			Vector3 max = new Vector3(float.MinValue, float.MinValue);
			Vector3[] corners = new Vector3[4];
			foreach (CardViewModel view in draggedViews)
			{
				view.GetComponent<RectTransform>().GetWorldCorners(corners);
				foreach (Vector3 corner in corners)
				{
					min = Vector3.Min(min, corner);
					max = Vector3.Max(max, corner);
				}
			}
			return new Bounds((min + max) / 2, max - min);
		}

		// The canvas is an overlay: a screen point is a world point.
		private Vector3 PointerPosition(PointerEventData e)
		{
			return new Vector3(e.position.x, e.position.y, transform.position.z);
		}
	}
}

using System.Collections.Generic;

namespace AlraVex
{
	/// <summary>
	/// Tableau piles are of type Pile; Tableau is the same value under its other name.
	/// </summary>
	public enum CardPileType { Deck_Draw, Deck_Discard, Foundation, Pile, Moving, Tableau = Pile }

	public enum PileHighlight { NOT_HIGHLIGHTED, HIGHLIGHTED }

	/// <summary>
	/// An ordered pile of cards, bottom card first: the draw or discard deck, a foundation, a
	/// tableau pile, or a moving pile that carries cards between them.
	/// </summary>
	public class CardPileModel
	{
		public CardPileType pileType { get; private set; }
		public List<Card> cards { get; private set; }
		public PileHighlight highlight { get; private set; }

		public CardPileModel(CardPileType pileType)
		{
			this.pileType = pileType;
			cards = new List<Card>();
		}

		public Card GetLastCard()
		{
			return cards.Count > 0 ? cards[cards.Count - 1] : null;
		}

		/// <summary>
		/// The lowest face-up card, where the visible part of a tableau pile starts.
		/// </summary>
		public Card GetFirstVisibleCard()
		{
			foreach (Card card in cards)
			{
				if (card.IsFaceUp())
				{
					return card;
				}
			}
			return null;
		}

		public Card GetCardBelow(Card card)
		{
			int index = cards.IndexOf(card);
			return index > 0 ? cards[index - 1] : null;
		}

		public int GetCardsCount()
		{
			return cards.Count;
		}

		/// <summary>
		/// Cards the player cannot pick up, face-down ones included.
		/// </summary>
		public List<Card> GetBlockedCards()
		{
			List<Card> blocked = new List<Card>();
			foreach (Card card in cards)
			{
				if (!card.IsInteractable)
				{
					blocked.Add(card);
				}
			}
			return blocked;
		}

		public int GetBlockedCardsCount()
		{
			return GetBlockedCards().Count;
		}

		public byte GetFaceDownCardsCount()
		{
			byte count = 0;
			foreach (Card card in cards)
			{
				if (card.IsFaceDown())
				{
					count++;
				}
			}
			return count;
		}

		public void SetInteractableToAll(bool interactable)
		{
			foreach (Card card in cards)
			{
				card.IsInteractable = interactable;
			}
		}

		public void SetInteractableToLast(int count, bool interactable)
		{
			for (int i = System.Math.Max(0, cards.Count - count); i < cards.Count; i++)
			{
				cards[i].IsInteractable = interactable;
			}
		}

		public void SetHighlight(PileHighlight highlight)
		{
			this.highlight = highlight;
		}
	}
}

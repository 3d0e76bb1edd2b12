using System.Collections.Generic;

namespace AlraVex
{
	/// <summary>
	/// The rules a board checks moves with and sets its cards' interactable flags by.
	/// </summary>
	public interface ICardRules
	{
		bool CanAddCards(Card card, CardPileModel toPileModel);
		bool CanAddCards(Card card, CardPileModel toPileModel, CardPileModel fromPileModel);
		bool CanAddCards(List<Card> toAddCards, CardPileModel toPileModel, CardPileModel fromPileModel);
		bool CardCanBeMovedFrom(Card card, CardPileModel fromPileModel);
		void UpdateCardsInteractableProperty(CardPileModel pile, BoardChannel.MoveCardSource moveSource = BoardChannel.MoveCardSource.PLAYER_INPUT);
	}
}

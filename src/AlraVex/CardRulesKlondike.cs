/*
 * Applies Klondike move rules per pile type. Every CanAddCards overload funnels into CanAddCard,
 * which routes to the foundation or tableau test; a multi-card move is judged by its first card.
 * Whether a card can be picked up rests mostly on its IsInteractable flag.
 * UpdateCardsInteractableProperty recomputes that flag for one pile, so the other checks see
 * values as of the last call for that pile. moveCardsFromFoundation decides whether foundation
 * cards may leave.
 */
using UnityEngine;
using System.Collections.Generic;

using Jalbelio.Base;

namespace AlraVex
{
    public class CardRulesKlondike : MHModel, ICardRules
    {
        protected bool moveCardsFromFoundation = false;

        public CardRulesKlondike(bool moveCardsFromFoundation = false)
        {
            this.moveCardsFromFoundation = moveCardsFromFoundation;
        }

        public virtual bool CanAddCards(Card card, CardPileModel toPileModel)
        {
            return this.CanAddCard(card, toPileModel, null);
        }

        public virtual bool CanAddCards(Card card, CardPileModel toPileModel, CardPileModel fromPileModel)
        {
            return this.CanAddCard(card, toPileModel, fromPileModel);
        }

        public virtual bool CanAddCards(List<Card> toAddCards, CardPileModel toPileModel, CardPileModel fromPileModel)
        {
            if (toAddCards == null || toAddCards.Count == 0)
            {
                UnityEngine.Debug.LogError("CanAddCards but no cards provided");
                return false;
            }
            // Non-interactable cards may move only when the source is the draw deck or is not
            // given.
            if (AreBlockedCards(toAddCards))
            {
                if (fromPileModel != null && fromPileModel.pileType != CardPileType.Deck_Draw)
                {
                    return false;
                }
            }
            // Foundations and the discard pile take one card at a time.
            if (toPileModel.pileType == CardPileType.Foundation || toPileModel.pileType == CardPileType.Deck_Discard)
            {
                if (toAddCards.Count > 1)
                {
                    return false;
                }
            }
            // Only the first card, the one landing on the target's last card, is tested; the cards
            // after it are not checked here.
            return CanAddCard(toAddCards[0], toPileModel, fromPileModel);
        }

		/// <summary>
		/// Checks run in order. A locked foundation refuses first, and face-down cards can leave
		/// only the draw deck. The draw deck's last card is always movable, and anything else
		/// follows its IsInteractable flag.
		/// </summary>
		public virtual bool CardCanBeMovedFrom(Card card, CardPileModel fromPileModel)
        {
			if (!moveCardsFromFoundation && fromPileModel.pileType == CardPileType.Foundation)
			{
				return false;
			}
	        if (card.IsFaceDown() && fromPileModel.pileType != CardPileType.Deck_Draw)
	        {
	            return false;
	        }
	        if (fromPileModel.pileType == CardPileType.Deck_Draw && fromPileModel.GetLastCard() == card)
	        {
	            return true;
	        }
	        return card.IsInteractable;
        }

		/// <summary>
		/// Resets the whole pile to non-interactable, then re-enables what may be picked up. Moving
		/// piles are made fully interactable, and pile types not handled here throw.
		/// </summary>
		public virtual void UpdateCardsInteractableProperty(CardPileModel pile, BoardChannel.MoveCardSource moveSource = BoardChannel.MoveCardSource.PLAYER_INPUT)
        {
			if (pile.pileType == CardPileType.Moving)
			{
				pile.SetInteractableToAll(true);
                return;
			}
            pile.SetInteractableToAll(false);
			if (!moveCardsFromFoundation && pile.pileType == CardPileType.Foundation)
			{
				return;
			}

            // On either deck pile only the end card is enabled, through SetInteractableToLast with
            // a count of 1.
            if (pile.pileType == CardPileType.Deck_Draw || pile.pileType == CardPileType.Deck_Discard)
            {
                if (pile.GetLastCard() != null)
                {
                    pile.SetInteractableToLast(1, true);
                }
            }
            else if (pile.pileType == CardPileType.Pile
            || pile.pileType == CardPileType.Foundation)
            {
                Card card = pile.GetLastCard();
                Card newCard;
                if (card != null)
                {
                    if (card.IsFaceUp())
                    {
                        card.IsInteractable = true;
                    }
                    else
                    {
                        // on start, its very logic to not allow moving facedown card from pile
                    }

					// Walks upward from the second-to-last card while each card is flagged, or is
					// face up and stacks on the card after it. The movable run is therefore the
					// unbroken sequence at the end. Example: face-down 5, then 9 hearts, 8 clubs,
					// 7 diamonds enables 7, 8 and 9 and stops at the 5. Foundation cards added
					// through CanAddCardToFoundation share one suit, so there the walk stops at
					// the first unflagged card.
					for (int i = pile.cards.Count - 2; i >= 0; i--)
					{
						newCard = pile.cards[i];
                        if (newCard.ignoreArrangeCardForMagicCard 
						|| (newCard.IsFaceUp() && CanCardsStack(newCard, card)))
                        {
                            newCard.IsInteractable = true;
                        }
                        else
                        {
                            break;
                        }
                        card = newCard;
                    }
                }
            }
            else
            {
                throw new UnityException("PileType not supported UpdateCardsInteractableProperty" + pile.pileType);
            }
        }

        /// <summary>
        /// An empty tableau column takes only a king; otherwise the last card must be face up and
        /// accept the new card by colour and value.
        /// </summary>
        protected virtual bool CanAddCardToPile(Card toAdd, CardPileModel toPileModel)
        {
            if (toPileModel.GetLastCard() == null)
            {
                if (toAdd.Value == CardValue.KING)
                {
                    return true;
                }
            }
            else
            {
                if (toPileModel.GetLastCard().IsFaceDown())
                {
                    return false;
                }
                if (CanCardsStack(toPileModel.GetLastCard(), toAdd))
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual bool CanAddCard(
            Card toAdd,
            CardPileModel toPileModel,
            CardPileModel fromPileModel)
        {
            // The discard pile accepts cards only from the draw deck, so a null source is refused;
            // this test runs before the interactable check.
            if (toPileModel.pileType == CardPileType.Deck_Discard)
            {
                if (fromPileModel != null && fromPileModel.pileType == CardPileType.Deck_Draw)
                {
                    return true;
                }
                return false;
            }
            
            // Flagged cards pass even when not interactable.
            if (!toAdd.IsInteractable && !toAdd.ignoreArrangeCardForMagicCard)
            {
                return false;
            }
			if (toPileModel.pileType == CardPileType.Foundation)
			{
				return CanAddCardToFoundation(toAdd, toPileModel);
			}
            if (toPileModel.pileType == CardPileType.Pile)
            {
                return CanAddCardToPile(toAdd, toPileModel);
            }
            // The draw deck never accepts cards; any other unhandled type is logged and refused.
            if (toPileModel.pileType == CardPileType.Deck_Draw)
            {
                return false;
            }
            UnityEngine.Debug.LogError("CanAddCard - type not implemented " + toPileModel.pileType);
            return false;
        }

		/// <summary>
		/// The cast to FoundationPileModel relies on the type check above. An empty foundation of
		/// the card's suit starts with an ace; after that each card must be one value higher than
		/// the top, for example a 5 on a 4.
		/// </summary>
		protected virtual bool CanAddCardToFoundation(Card toAdd, CardPileModel toPileModel)
		{
			if (toPileModel.pileType != CardPileType.Foundation)
			{
				return false;
			}
			if ((toPileModel as FoundationPileModel).SuitType != toAdd.Suit)
			{
				return false;
			}
            if (toPileModel.GetLastCard() == null)
            {
                return (toAdd.Value == CardValue.ACE);
            }
            return (toPileModel.GetLastCard().Value == toAdd.Value - 1);
		}

        /// <summary>
        /// True only for one black suit (club, spade) against one red suit (diamond, heart), in
        /// either order.
        /// </summary>
        protected virtual bool CheckSuitOnPile(CardSuit suit1, CardSuit suit2)
        {
            if (suit1 == CardSuit.CLUB || suit1 == CardSuit.SPADE)
            {
                if (suit2 == CardSuit.DIAMOND || suit2 == CardSuit.HEART)
                {
                    return true;
                }
            }

            if (suit2 == CardSuit.CLUB || suit2 == CardSuit.SPADE)
            {
                if (suit1 == CardSuit.DIAMOND || suit1 == CardSuit.HEART)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the enums' integer values: bottomNewCard must be exactly one below topCard, for
        /// example an 8 of clubs under a 9 of hearts.
        /// </summary>
        protected virtual bool CanCardsStack(Card topCard, Card bottomNewCard)
        {
            if (!CheckSuitOnPile(topCard.Suit, bottomNewCard.Suit))
            {
                return false;
            }

            return ((int)topCard.Value == ((int)bottomNewCard.Value + 1));
        }

        /// <summary>
        /// True as soon as any card in the list is not interactable.
        /// </summary>
        protected virtual bool AreBlockedCards(List<Card> cards)
        {
            foreach (Card card in cards)
            {
                if (!card.IsInteractable)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

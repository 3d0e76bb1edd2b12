using AlraVex;

namespace HintPowerUp {

  public class HintCondition {

    public class CardsToFoundation : ICondition, IPileFoundationCondition {
      public CardsToFoundation(SolitaireBoardModel board) {
        this.board = board;
      }

      public SolitaireBoardModel board { get; private set; }

      public Hint Evaluate(CardPileModel firstPile, CardPileModel foundationPile) {
        Card card = firstPile.GetLastCard();
        if (card == null || !card.IsInteractable || card.hasViewInTransit) {
          return null;
        }

        // Only the pile's top card is tried, so a hint to the foundation always moves a single
        // card.
        bool cardMoves = board.cardRules.CanAddCards(card, foundationPile, firstPile);
        if (cardMoves) {
          return Hint.GetCardHint(card, firstPile, foundationPile);
        }
        return null;
      }
    }

    /// <summary>
    ///   Moves the first visible card of the table field onto another pile that has a visible card
    /// if doing so empties the source pile or uncovers a card that can't be interacted with.
    /// </summary>
    public class UnlockCardOrEmptySpace : ICondition, IPilePileCondition {
      public UnlockCardOrEmptySpace(SolitaireBoardModel board) {
        this.board = board;
      }

      public SolitaireBoardModel board { get; private set; }

      public Hint Evaluate(CardPileModel firstPile, CardPileModel secondPile) {
        Card lastCard = firstPile.GetFirstVisibleCard();
        Card lastCardSecondPile = secondPile.GetFirstVisibleCard();
        // A card that is mid-animation or not interactable is never suggested, so hints only use
        // settled, usable cards.
        if (lastCard == null || lastCard.hasViewInTransit || !lastCard.IsInteractable) {
          return null;
        }
        if (lastCardSecondPile == null) {
          return null;
        }
        bool cardMoves = board.cardRules.CanAddCards(lastCard, secondPile);
        if (!cardMoves) {
          return null;
        }

        Card cardBelow = firstPile.GetCardBelow(lastCard);
        // Emptying the source pile only counts when the target already holds cards, so moving a
        // lone card onto an empty pile gives no hint.
        bool emptyPile = cardBelow == null && secondPile.GetCardsCount() > 0;
        // Kings are excluded here; a king uncovering a face-down card is the MoveKingFromPile
        // rule.
        bool uncoversLockedCard = lastCard.Value != CardValue.KING && cardBelow != null && !cardBelow.IsInteractable;

        if (emptyPile || uncoversLockedCard) {
          return Hint.GetCardHint(lastCard, firstPile, secondPile);
        }

        return null;
      }

      public override string ToString() {
        return "UnlockCardOrEmptySpace";
      }
    }

    /// <summary>
    /// Moves the card in the card field to a pile field if it is a king and the field it came
    /// from has a card faced down as the next card from the end.
    /// </summary>
    public class MoveKingFromPile : ICondition, IPilePileCondition {
      public MoveKingFromPile(SolitaireBoardModel board) {
        this.board = board;
      }

      public SolitaireBoardModel board { get; private set; }

      public Hint Evaluate(CardPileModel firstPile, CardPileModel secondPile) {
        Card lastCard = firstPile.GetFirstVisibleCard();
        if (lastCard == null || lastCard.hasViewInTransit) {
          return null;
        }
        bool cardMoves = board.cardRules.CanAddCards(lastCard, secondPile);
        if (!cardMoves) {
          return null;
        }
        Card cardBelow = firstPile.GetCardBelow(lastCard);
        // Unlike UnlockCardOrEmptySpace, the card below must be face down, and the moving card's
        // own interactability is not checked.
        bool cardBelowDisabled = lastCard.Value == CardValue.KING && cardBelow != null && cardBelow.IsFaceDown();
        if (cardBelowDisabled) {
          return Hint.GetCardHint(lastCard, firstPile, secondPile);
        }
        return null;
      }

      public override string ToString() {
        return "MoveKingFromPile";
      }
    }

    /// <summary>
    /// Moves the card in the discard pile to a table if it is a king.
    /// </summary>
    public class MoveKingFromDiscard : ICondition, IDiscardPileCondition {
      public MoveKingFromDiscard(SolitaireBoardModel board) {
        this.board = board;
      }

      public SolitaireBoardModel board { get; private set; }

      public Hint Evaluate(CardPileModel discardPile, CardPileModel secondPile) {
        Card lastCard = discardPile.GetLastCard();
        if (lastCard == null || lastCard.hasViewInTransit) {
          return null;
        }

        bool cardMoves = board.cardRules.CanAddCards(lastCard, secondPile);
        if (!cardMoves) {
          return null;
        }

        bool isKing = lastCard.Value == CardValue.KING;
        if (isKing) {
          return Hint.GetCardHint(lastCard, discardPile, secondPile);
        }
        return null;
      }

      public override string ToString() {
        return "MoveKingFromDiscard";
      }
    }

    /// <summary>
    /// Moves the card in the discard pile to a table if it can be placed on a non-empty table pile.
    /// </summary>
    public class MoveCardFromDiscard : ICondition, IDiscardPileCondition {
      public MoveCardFromDiscard(SolitaireBoardModel board) {
        this.board = board;
      }

      public SolitaireBoardModel board { get; private set; }

      public Hint Evaluate(CardPileModel discardPile, CardPileModel secondPile) {
        Card lastCard = discardPile.GetLastCard();
        if (lastCard == null || lastCard.hasViewInTransit) {
          return null;
        }

        bool cardMoves = board.cardRules.CanAddCards(lastCard, secondPile);
        if (!cardMoves) {
          return null;
        }

        // Only a face-up top card on the target passes, so moves onto an empty pile are left to
        // the king rule.
        bool targetHasFaceUpCard = secondPile.GetLastCard() != null && secondPile.GetLastCard().IsFaceUp();
        if (targetHasFaceUpCard) {
          return Hint.GetCardHint(lastCard, discardPile, secondPile);
        }
        return null;
      }

      public override string ToString() {
        return "MoveCardFromDiscard";
      }
    }
  }
}

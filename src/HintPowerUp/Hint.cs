using AlraVex;

namespace HintPowerUp {

  public enum HintType { CardMove, DrawCard, ResetDeck, Magic }

  public enum HintState { Off, Lighted }

  /// <summary>
  /// One suggestion for the player: a card to move from one pile to another, a draw, a deck reset
  /// (its source is the draw pile) or the magic button (no card, no piles).
  /// </summary>
  public class Hint {
    private HintType hintType;
    private Card card;
    private CardPileModel source;
    private CardPileModel destination;

    private Hint(HintType hintType, Card card, CardPileModel source, CardPileModel destination) {
      this.hintType = hintType;
      this.card = card;
      this.source = source;
      this.destination = destination;
    }

    public static Hint GetCardHint(Card card, CardPileModel source, CardPileModel destination) {
      return new Hint(HintType.CardMove, card, source, destination);
    }

    public static Hint GetDrawHint(Card card, CardPileModel drawPile, CardPileModel discardPile) {
      return new Hint(HintType.DrawCard, card, drawPile, discardPile);
    }

    public static Hint GetDeckResetHint(CardPileModel drawPile) {
      return new Hint(HintType.ResetDeck, null, drawPile, null);
    }

    public static Hint GetMagicHint() {
      return new Hint(HintType.Magic, null, null, null);
    }

    public HintType GetHintType() {
      return hintType;
    }

    public Card GetCard() {
      return card;
    }

    public CardPileModel GetSource() {
      return source;
    }

    public CardPileModel GetDestination() {
      return destination;
    }
  }
}

using AlraVex;

namespace HintPowerUp {

  /// <summary>
  /// A hint rule: looks at a move from the first pile to the second and returns its hint, or null.
  /// </summary>
  public interface ICondition {
    Hint Evaluate(CardPileModel firstPile, CardPileModel secondPile);
  }

  /// <summary>
  /// Forms of rule by the piles they take: a tableau or discard pile and a foundation, two
  /// tableau piles, the discard pile and a tableau pile.
  /// </summary>
  public interface IPileFoundationCondition {}

  public interface IPilePileCondition {}

  public interface IDiscardPileCondition {}
}

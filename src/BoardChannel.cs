using System.Collections.Generic;
using UnityEngine.Events;
using Jalbelio.Events;
using AlraVex;
using HintPowerUp;

/// <summary>
/// Events on a board's own bus: moves between piles, deck resets, scores, hints and magic.
/// </summary>
public class BoardChannel : GameEvent
{
	public delegate void AtFinish(bool success);

	public enum MoveCardSource { PLAYER_INPUT, MAGIC, UNDO, AUTO_END }

	/// <summary>
	/// Asks the board to move cards. A player's move is checked against the board's rules and
	/// refused if illegal; a rollback returns cards to where they came from. A single card moves
	/// alone, without the cards above it.
	/// </summary>
	public class MoveCardsFromPileToPile : BoardChannel
	{
		public List<Card> sentCards { get; private set; }
		public CardPileModel fromPile { get; private set; }
		public CardPileModel toPile { get; private set; }
		public MoveCardSource moveCardSource { get; private set; }
		public bool isRollback { get; private set; }
		public bool isShortSwipe { get; private set; }
		public bool canUndo { get; private set; }

		public MoveCardsFromPileToPile(Card card, CardPileModel fromPile, CardPileModel toPile, MoveCardSource moveCardSource, bool isRollback = false, bool isShortSwipe = false, bool canUndo = true)
			: this(new List<Card> { card }, fromPile, toPile, moveCardSource, isRollback, isShortSwipe, canUndo)
		{
		}

		public MoveCardsFromPileToPile(List<Card> sentCards, CardPileModel fromPile, CardPileModel toPile, MoveCardSource moveCardSource, bool isRollback = false, bool isShortSwipe = false, bool canUndo = true)
		{
			this.sentCards = sentCards;
			this.fromPile = fromPile;
			this.toPile = toPile;
			this.moveCardSource = moveCardSource;
			this.isRollback = isRollback;
			this.isShortSwipe = isShortSwipe;
			this.canUndo = canUndo;
		}
	}

	/// <summary>
	/// The board has moved the cards in its model; their views follow.
	/// </summary>
	public class UpdateMoveCardViewsFromPileToPile : BoardChannel
	{
		public List<Card> sentCards { get; private set; }
		public CardPileModel fromPile { get; private set; }
		public CardPileModel toPile { get; private set; }
		public MoveCardSource moveCardSource { get; private set; }

		public UpdateMoveCardViewsFromPileToPile(List<Card> sentCards, CardPileModel fromPile, CardPileModel toPile, MoveCardSource moveCardSource)
		{
			this.sentCards = sentCards;
			this.fromPile = fromPile;
			this.toPile = toPile;
			this.moveCardSource = moveCardSource;
		}
	}

	public class AfterCardsReachedDestination : BoardChannel
	{
		public MoveCardSource moveCardSource { get; private set; }

		public AfterCardsReachedDestination(MoveCardSource moveCardSource)
		{
			this.moveCardSource = moveCardSource;
		}
	}

	public class AfterCardTurnFace : BoardChannel
	{
		public Card card { get; private set; }

		public AfterCardTurnFace(Card card)
		{
			this.card = card;
		}
	}

	public class GenerateCardsAfterDeal : BoardChannel {}

	/// <summary>
	/// Turns the discard pile back over onto the empty draw pile.
	/// </summary>
	public class DeckReset : BoardChannel
	{
		public MoveCardSource moveCardSource { get; private set; }
		public bool shouldBeTracked { get; private set; }

		public DeckReset(MoveCardSource moveCardSource, bool shouldBeTracked)
		{
			this.moveCardSource = moveCardSource;
			this.shouldBeTracked = shouldBeTracked;
		}
	}

	public class UndoDeckReset : BoardChannel {}

	/// <summary>
	/// A player's new score, the points just won (negative when lost) and the card that scored.
	/// </summary>
	public class ScoreUpdateEvent : BoardChannel
	{
		public int score { get; private set; }
		public int points { get; private set; }
		public Player player { get; private set; }
		public Card card { get; private set; }
		public bool isBonus { get; private set; }

		public ScoreUpdateEvent(int score, int points, Player player, Card card = null, bool isBonus = false)
		{
			this.score = score;
			this.points = points;
			this.player = player;
			this.card = card;
			this.isBonus = isBonus;
		}

		public bool isPositive()
		{
			return points > 0;
		}
	}

	public class HintActionEvent : BoardChannel {}

	public class HintStateEvent : BoardChannel
	{
		public HintState state { get; private set; }

		public HintStateEvent(HintState state)
		{
			this.state = state;
		}
	}

	public class HintAnimationRequestEvent : BoardChannel
	{
		public Hint hint { get; private set; }
		public bool shouldBeTracked { get; private set; }

		public HintAnimationRequestEvent(Hint hint, bool shouldBeTracked = true)
		{
			this.hint = hint;
			this.shouldBeTracked = shouldBeTracked;
		}
	}

	public class SendToFoundationAnimationStarted : BoardChannel {}

	public class SendToFoundationAnimationFinished : BoardChannel {}

	/// <summary>
	/// The magic button was pressed; the callback, if any, learns whether a card was sent off.
	/// </summary>
	public class MagicActionEvent : BoardChannel
	{
		public AtFinish callback { get; private set; }

		public MagicActionEvent(AtFinish callback = null)
		{
			this.callback = callback;
		}
	}

	public class MagicStateEvent : BoardChannel
	{
		public MagicPowerUp.MagicState state { get; private set; }

		public MagicStateEvent(MagicPowerUp.MagicState state)
		{
			this.state = state;
		}
	}

	/// <summary>
	/// On an animated board, magic picked this card; the view lifts it and flies it off.
	/// </summary>
	public class WhichCardWillMoveWithMagic : BoardChannel
	{
		public Card cardToMoveWithMagic { get; private set; }
		public CardPileModel fromPile { get; private set; }
		public CardSuit cardsuit { get; private set; }

		public WhichCardWillMoveWithMagic(Card cardToMoveWithMagic, CardPileModel fromPile, CardSuit cardsuit)
		{
			this.cardToMoveWithMagic = cardToMoveWithMagic;
			this.fromPile = fromPile;
			this.cardsuit = cardsuit;
		}
	}

	/// <summary>
	/// The local player used magic on an animated board: the magic button plays its stars.
	/// </summary>
	public class AnimateMagicButton : BoardChannel {}

	/// <summary>
	/// Adds minutes to the board's narrow-loss timer, starting it if needed.
	/// </summary>
	public class StartNarrowLossTimer : BoardChannel
	{
		public int minutes { get; private set; }

		public StartNarrowLossTimer(int minutes)
		{
			this.minutes = minutes;
		}
	}

	public class EnableNewGameButton : BoardChannel {}

	/// <summary>
	/// Starts the end-game countdown on the board; player is the one whose finish started it.
	/// </summary>
	public class StartEndGameTimer : BoardChannel
	{
		public Player player { get; private set; }

		public StartEndGameTimer(Player player)
		{
			this.player = player;
		}
	}

	public class Elapsed20SecondsTimer : BoardChannel {}

	public class ElapsedEndGameTimer : BoardChannel {}

	/// <summary>
	/// Every dealt card has its view.
	/// </summary>
	public class BoardGeneratedCards : BoardChannel {}

	public class TouchCard : BoardChannel
	{
		public Card card { get; private set; }

		public TouchCard(Card card)
		{
			this.card = card;
		}
	}

	/// <summary>
	/// A tapped or dropped card had nowhere to go.
	/// </summary>
	public class TouchCardFailed : BoardChannel
	{
		public Card card { get; private set; }

		public TouchCardFailed(Card card)
		{
			this.card = card;
		}
	}

	public class HintActionEventValid : BoardChannel {}

	/// <summary>
	/// The local player trails the best opponent (or no longer does).
	/// </summary>
	public class AnimateBeingBehind : BoardChannel
	{
		public bool shouldAnimate { get; private set; }

		public AnimateBeingBehind(bool shouldAnimate)
		{
			this.shouldAnimate = shouldAnimate;
		}
	}

	/// <summary>
	/// A moving pile starts flying its cards to their destination.
	/// </summary>
	public class MovingPileAnimateTo : BoardChannel {}

	/// <summary>
	/// Asks the board's views to fly the cards, through a moving pile, to the destination and then
	/// make the move; the callback learns whether the board took it.
	/// </summary>
	public class MoveCardsFromPileToPileWithAnimation : BoardChannel
	{
		public List<Card> sentCards { get; private set; }
		public CardPileModel fromPile { get; private set; }
		public CardPileModel toPile { get; private set; }
		public MoveCardSource moveCardSource { get; private set; }
		public AtFinish callback { get; private set; }
		public bool canUndo { get; private set; }
		// The moving pile to fly with instead of the first free one.
		public MovingPileModel useReservedMovingPile;

		public MoveCardsFromPileToPileWithAnimation(Card card, CardPileModel fromPile, CardPileModel toPile, MoveCardSource moveCardSource, AtFinish callback = null, bool canUndo = true)
			: this(new List<Card> { card }, fromPile, toPile, moveCardSource, callback, canUndo)
		{
		}

		public MoveCardsFromPileToPileWithAnimation(List<Card> sentCards, CardPileModel fromPile, CardPileModel toPile, MoveCardSource moveCardSource, AtFinish callback = null, bool canUndo = true)
		{
			this.sentCards = sentCards;
			this.fromPile = fromPile;
			this.toPile = toPile;
			this.moveCardSource = moveCardSource;
			this.callback = callback;
			this.canUndo = canUndo;
		}
	}

	/// <summary>
	/// An animated move begins; the board view fills in the views of its piles and cards for the
	/// listeners after it.
	/// </summary>
	public class MoveCardsFromPileToPileStart : BoardChannel
	{
		public List<Card> sentCards { get; private set; }
		public CardPileModel fromPile { get; private set; }
		public CardPileModel toPile { get; private set; }
		public CardPileViewModel fromPileVM;
		public CardPileViewModel toPileVM;
		public List<CardViewModel> sentCardsVM;

		public MoveCardsFromPileToPileStart(List<Card> sentCards, CardPileModel fromPile, CardPileModel toPile)
		{
			this.sentCards = sentCards;
			this.fromPile = fromPile;
			this.toPile = toPile;
		}
	}

	public class RequestCardHighlight : BoardChannel
	{
		public CardViewModel cardView { get; private set; }

		public RequestCardHighlight(CardViewModel cardView)
		{
			this.cardView = cardView;
		}
	}

	public class RequestCardDehighlight : BoardChannel
	{
		public CardViewModel cardView { get; private set; }

		public RequestCardDehighlight(CardViewModel cardView)
		{
			this.cardView = cardView;
		}
	}

	public class RequestPileHighlight : BoardChannel
	{
		public CardPileViewModel pileView { get; private set; }

		public RequestPileHighlight(CardPileViewModel pileView)
		{
			this.pileView = pileView;
		}
	}

	public class RequestPileDehighlight : BoardChannel
	{
		public CardPileViewModel pileView { get; private set; }

		public RequestPileDehighlight(CardPileViewModel pileView)
		{
			this.pileView = pileView;
		}
	}

	/// <summary>
	/// The magic star flies to the card's view; the callback goes on once it has arrived.
	/// </summary>
	public class CardMovedByMagic : BoardChannel
	{
		public CardViewModel cardViewModel { get; private set; }
		public UnityAction callback { get; private set; }

		public CardMovedByMagic(CardViewModel cardViewModel, UnityAction callback)
		{
			this.cardViewModel = cardViewModel;
			this.callback = callback;
		}
	}

	/// <summary>
	/// A toast message slides over the board, and it has gone again.
	/// </summary>
	public class ToastMessageOpened : BoardChannel {}

	public class ToastMessageClosed : BoardChannel {}
}

/*
 * Checks the hint feature on boards laid out from card strings: HintManager's published states and
 * hints on the board's bus, single pile and discard conditions, and HintStrategy's choice as cards
 * are moved, removed or cleared.
 */
using System.Collections.Generic;
using AlraVex;
using HintPowerUp;
using Jalbelio.Events;
using Xunit;
using static TestBoard;

public class HintTests : GameTest
{
	[Fact]
	public void HintManagerPublishesTheStateAndTheStrategysChoice()
	{
		var board = New();
		var p = board.pilesTableau;
		var ace = Put(board, p[0], "_3C AS");
		Put(board, p[1], "9D");
		var draw = Put(board, board.pileDraw, "_5H _6H");
		new HintManager(board.myBus, new HintStrategy(board));
		var states = new List<HintState>();
		var hints = new List<Hint>();
		board.myBus.AddListener<BoardChannel.HintStateEvent>(this, e => states.Add(e.state));
		board.myBus.AddListener<BoardChannel.HintAnimationRequestEvent>(this, e => hints.Add(e.hint));
		// Reads the newest animation request right after publishing, so it depends on the manager
		// answering the action event inside Publish; with no hint in the list yet the index would
		// be out of range.
		System.Func<Hint> ask = () =>
		{
			board.myBus.Publish(new BoardChannel.HintActionEvent());
			return hints[hints.Count - 1];
		};

		// A move before the game start publishes no state yet; states begin after StartGame
		// carrying this board's bus reaches the global bus.
		board.myBus.Publish(new BoardChannel.AfterCardsReachedDestination(BoardChannel.MoveCardSource.PLAYER_INPUT));
		Assert.Empty(states);
		EventBus.Instance.Publish(new GameChannel.StartGame(board.myBus, new List<Player> { board.player }));
		board.myBus.Publish(new BoardChannel.SendToFoundationAnimationStarted());
		board.myBus.Publish(new BoardChannel.AfterCardTurnFace(ace[0]));
		board.myBus.Publish(new BoardChannel.SendToFoundationAnimationFinished());
		// The start and the foundation animation events leave exactly Lighted, Off, Lighted, so
		// the light is back on once the animation has finished.
		Assert.Equal(new[] { HintState.Lighted, HintState.Off, HintState.Lighted }, states);
		Hint hint = ask();
		Assert.Equal(HintType.CardMove, hint.GetHintType());
		Assert.Same(ace[1], hint.GetCard());
		Assert.Same(board.pileFoundations[CardSuit.SPADE], hint.GetDestination());

		Move(board, ace.GetRange(1, 1), p[0], board.pileFoundations[CardSuit.SPADE]);
		Assert.Equal(HintState.Off, states[states.Count - 1]);
		Assert.Same(draw[1], ask().GetCard());
		// With the spade ace gone the hint is the top draw card; two flips since the last
		// foundation move turn it into Magic, and once magic is disabled through its state event
		// it falls back to DrawCard.
		board.boardState.numFlipsSinceLastFoundationMove = 2;
		Assert.Equal(HintType.Magic, ask().GetHintType());
		board.myBus.Publish(new BoardChannel.MagicStateEvent(MagicPowerUp.MagicState.Disabled));
		Assert.Equal(HintType.DrawCard, ask().GetHintType());

		// Emptying the draw pile into the discard turns the hint into ResetDeck, sourced at the
		// draw pile.
		Move(board, draw.GetRange(1, 1), board.pileDraw, board.pileDiscard);
		Move(board, draw.GetRange(0, 1), board.pileDraw, board.pileDiscard);
		Assert.Equal(HintType.ResetDeck, ask().GetHintType());
		Assert.Same(board.pileDraw, hints[hints.Count - 1].GetSource());
	}

	[Fact]
	public void PileConditionsHintOnlyMovesThatUncoverOrEmptyAPile()
	{
		var board = New();
		var p = board.pilesTableau;
		var unlock = new HintCondition.UnlockCardOrEmptySpace(board);
		var king = new HintCondition.MoveKingFromPile(board);
		var seven = Put(board, p[0], "_2C 7H");
		var eight = Put(board, p[1], "8S");
		var kings = Put(board, p[2], "_3C KD");
		Put(board, p[3], "9H");

		// 7H onto 8S uncovers the underscored 2C and the lone 8S onto 9H empties its pile, so both
		// are hinted; KD onto the empty fifth pile is not, as that case belongs to
		// MoveKingFromPile, which in turn ignores the non-king 7H.
		Assert.Same(seven[1], unlock.Evaluate(p[0], p[1]).GetCard());
		Assert.Same(eight[0], unlock.Evaluate(p[1], p[3]).GetCard());
		Assert.Null(unlock.Evaluate(p[2], p[4]));
		Assert.Null(king.Evaluate(p[0], p[1]));
		Assert.Same(p[4], king.Evaluate(p[2], p[4]).GetDestination());
		// Once the 7H's view is in transit, the same move gives no hint.
		seven[1].hasViewInTransit = true;
		Assert.Null(unlock.Evaluate(p[0], p[1]));
	}

	[Fact]
	public void DiscardConditionsAndTheStrategysPriorities()
	{
		var board = New();
		var p = board.pilesTableau;
		var strategy = new HintStrategy(board);
		Put(board, p[0], "8S");
		var kings = Put(board, board.pileDiscard, "7H KS");

		// The top KS may go to the empty second pile through the king condition, the plain discard
		// condition offers nothing there, and the strategy's first pick is that king move.
		Assert.Same(kings[1], new HintCondition.MoveKingFromDiscard(board).Evaluate(board.pileDiscard, p[1]).GetCard());
		Assert.Null(new HintCondition.MoveCardFromDiscard(board).Evaluate(board.pileDiscard, p[1]));
		Assert.Same(p[1], strategy.getAvailableHint().GetDestination());

		// After removing the king by hand the interactable update is needed for the 7H beneath to
		// count; the hint then becomes 7H onto 8S.
		board.pileDiscard.cards.Remove(kings[1]);
		board.cardRules.UpdateCardsInteractableProperty(board.pileDiscard);
		Assert.Same(p[0], strategy.getAvailableHint().GetDestination());

		var ace = Put(board, p[1], "AC");
		Put(board, board.pileFoundations[CardSuit.HEART], "AH 2H 3H 4H 5H 6H");
		// With hearts built to 6 and a free AC, the strategy picks the 7H; after the discard is
		// cleared it picks the ace, and with no move left it offers Magic.
		Assert.Same(kings[0], strategy.getAvailableHint().GetCard());
		board.pileDiscard.cards.Clear();
		Assert.Same(ace[0], strategy.getAvailableHint().GetCard());
		p[1].cards.Clear();
		Assert.Equal(HintType.Magic, strategy.getAvailableHint().GetHintType());
	}
}

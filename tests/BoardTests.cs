/*
 * Exercises the solitaire board model directly, without a scene. Boards come from TestBoard's New,
 * and cards are placed with Put, moved with Move and read back with Show. By the assertions, Show
 * marks face-down cards with a leading underscore and non-interactable ones with an exclamation
 * mark. Events on the board's own bus (myBus) are counted to check card turns, scores and
 * generation. Shuffle choice, moving piles and end-game results are checked separately.
 */
using System.Collections.Generic;
using System.Linq;
using AlraVex;
using Jalbelio.Events;
using UnityEngine;
using Xunit;
using static TestBoard;

public class BoardTests : GameTest
{
	/// <summary>
	/// Joins every tableau pile's text, then the draw pile's, with " | ", so two deals compare as
	/// one string covering the positions of all 52 cards.
	/// </summary>
	static string Layout(SolitaireBoardModel board)
	{
		return string.Join(" | ", board.pilesTableau.Select(Show)) + " | " + Show(board.pileDraw);
	}

	[Fact]
	public void SameSeedDealsTheSameLegalKlondikeLayout()
	{
		// Seed 7 is dealt twice and seed 8 once: equal seeds must give equal layouts and different
		// seeds different ones. The generation event is counted only on the first board, since
		// only it has the listener.
		var board = New(7);
		int generated = 0;
		board.myBus.AddListener<BoardChannel.GenerateCardsAfterDeal>(this, e => generated++);
		board.StartDeal();
		var again = New(7);
		again.StartDeal();
		var other = New(8);
		other.StartDeal();

		Assert.Equal(1, generated);
		Assert.Equal(Layout(board), Layout(again));
		Assert.NotEqual(Layout(board), Layout(other));
		// This is the Klondike shape: pile i holds i+1 cards with i of them face down. That puts
		// 1+2+…+7 = 28 cards on the tableau and leaves 52 − 28 = 24 face down in the draw pile.
		for (int i = 0; i < 7; i++)
		{
			CardPileModel pile = board.pilesTableau[i];
			Assert.Equal(i + 1, pile.GetCardsCount());
			Assert.Equal(i, pile.GetFaceDownCardsCount());
			Assert.True(pile.GetLastCard().IsFaceUp() && pile.GetLastCard().IsInteractable);
		}
		Assert.Equal(24, board.pileDraw.GetFaceDownCardsCount());
		Assert.True(board.pileDraw.GetLastCard().IsInteractable);
		// Counting distinct card texts among the map keys checks that no card was dealt twice.
		Assert.Equal(52, board.cardModelToPileModel.Keys.Select(c => c.ToString()).Distinct().Count());

		// Only seed 8 has the FourK type, so asking for that type must return id 8. The same three
		// arguments must pick the same model instance both times.
		var shuffles = new ShuffleManager(new List<ShuffleModel> { new ShuffleModel(7), new ShuffleModel(8, ShuffleModel.ShuffleType.FourK), new ShuffleModel(9) });
		Assert.Same(shuffles.GetRandomShuffleModelForGame(3, TournamentType.Tower, 503), shuffles.GetRandomShuffleModelForGame(3, TournamentType.Tower, 503));
		Assert.Equal(8, shuffles.GetRandomShuffleIdOfTypes(new List<ShuffleModel.ShuffleType> { ShuffleModel.ShuffleType.FourK }).GetValue());
	}

	[Fact]
	public void LegalMovesGoThroughAndIllegalOnesAreRefused()
	{
		var board = New();
		var p = board.pilesTableau;
		var spades = Put(board, p[0], "_2C 8S");
		var hearts = Put(board, p[1], "_AD 7H");
		var diamonds = Put(board, p[2], "7D");
		var kings = Put(board, p[3], "_5S KC");
		var nine = Put(board, p[6], "9H");
		var turned = new List<Card>();
		var scores = new List<int>();
		board.myBus.AddListener<BoardChannel.AfterCardTurnFace>(this, e => turned.Add(e.card));
		board.myBus.AddListener<BoardChannel.ScoreUpdateEvent>(this, e => scores.Add(e.points));

		// In order, 7H onto 8S is legal and turns AD face up. 7D onto 8S-7H, onto the discard pile
		// and onto the empty pile 4 are all refused. KC onto the empty pile 4 is legal and turns
		// 5S.
		Move(board, hearts.GetRange(1, 1), p[1], p[0]);
		Move(board, diamonds, p[2], p[0]);
		Move(board, diamonds, p[2], board.pileDiscard);
		Move(board, diamonds, p[2], p[4]);
		Move(board, kings.GetRange(1, 1), p[3], p[4]);
		Assert.Equal("_2C 8S 7H", Show(p[0]));
		Assert.Equal("AD", Show(p[1]));
		Assert.Equal("7D", Show(p[2]));
		Assert.Equal("5S", Show(p[3]));
		Assert.Equal("KC", Show(p[4]));
		Assert.Equal(new[] { hearts[0], kings[0] }, turned);

		// The 8S-7H run is refused by the spade foundation. AD goes to the diamond foundation, and
		// the run then goes onto 9H, uncovering 2C. 2C, a club, is refused by the diamond
		// foundation.
		Move(board, new List<Card> { spades[1], hearts[1] }, p[0], board.pileFoundations[CardSuit.SPADE]);
		Move(board, hearts.GetRange(0, 1), p[1], board.pileFoundations[CardSuit.DIAMOND]);
		Move(board, new List<Card> { spades[1], hearts[1] }, p[0], p[6]);
		Move(board, spades.GetRange(0, 1), p[0], board.pileFoundations[CardSuit.DIAMOND]);
		Assert.Equal("9H 8S 7H", Show(p[6]));
		Assert.Equal("2C", Show(p[0]));
		Assert.Equal("!AD", Show(board.pileFoundations[CardSuit.DIAMOND]));
		// Only the foundation move scored, so exactly one score event of 1 point is heard and the
		// player's total is 1.
		Assert.Equal(new[] { 1 }, scores);
		Assert.Equal(1, board.player.gameData.score);
	}

	[Fact]
	public void DrawTurnsTheTopCardOverAndResetReturnsTheDiscardPile()
	{
		// The draw pile's last card is its top, so reversing the list gives the order in which
		// cards come off the pile.
		var board = New(3);
		board.StartDeal();
		var drawOrder = new List<Card>(board.pileDraw.cards);
		drawOrder.Reverse();

		Move(board, new List<Card> { drawOrder[0] }, board.pileDraw, board.pileDiscard);
		Assert.Same(drawOrder[0], board.pileDiscard.GetLastCard());
		Assert.True(drawOrder[0].IsFaceUp() && drawOrder[0].IsInteractable);
		// A reset while the draw pile still holds cards changes nothing: after one card is drawn
		// from 24, the pile stays at 23.
		board.myBus.Publish(new BoardChannel.DeckReset(BoardChannel.MoveCardSource.PLAYER_INPUT, true));
		Assert.Equal(23, board.pileDraw.GetCardsCount());

		// Drawing the remaining 23 cards empties the draw pile and leaves the discard pile in the
		// order the cards came off.
		for (int i = 1; i < 24; i++)
			Move(board, new List<Card> { board.pileDraw.GetLastCard() }, board.pileDraw, board.pileDiscard);
		Assert.Equal(drawOrder, board.pileDiscard.cards);
		// Now the reset moves all 24 cards back face down, with the first-drawn card on top again,
		// and counts one flip since the last foundation move. Undoing the reset restores the
		// discard order and sets the count back to 0.
		board.myBus.Publish(new BoardChannel.DeckReset(BoardChannel.MoveCardSource.PLAYER_INPUT, true));
		Assert.Equal(0, board.pileDiscard.GetCardsCount());
		Assert.Equal(24, board.pileDraw.GetFaceDownCardsCount());
		Assert.Same(drawOrder[0], board.pileDraw.GetLastCard());
		Assert.Equal(1, board.boardState.numFlipsSinceLastFoundationMove);

		board.myBus.Publish(new BoardChannel.UndoDeckReset());
		Assert.Equal(drawOrder, board.pileDiscard.cards);
		Assert.Equal(0, board.boardState.numFlipsSinceLastFoundationMove);
	}

	[Fact]
	public void FoundationsAndBlockedCardsAreLockedForThePlayerOnly()
	{
		var board = New();
		var p = board.pilesTableau;
		// 8D-7C is a valid run, but 5H below it does not lead into 8D, so 5H is shown with "!".
		var club = Put(board, board.pileFoundations[CardSuit.CLUB], "AC 2C");
		var run = Put(board, p[0], "_9S 5H 8D 7C");
		Assert.Equal("_9S !5H 8D 7C", Show(p[0]));
		// The board's rules keep a card on its foundation. A CardRulesKlondike built with true
		// lets it move once the interactable flags are refreshed.
		Assert.False(board.cardRules.CardCanBeMovedFrom(club[1], board.pileFoundations[CardSuit.CLUB]));
		var loose = new CardRulesKlondike(true);
		loose.UpdateCardsInteractableProperty(board.pileFoundations[CardSuit.CLUB]);
		Assert.True(loose.CardCanBeMovedFrom(club[1], board.pileFoundations[CardSuit.CLUB]));
		// A run that starts at the blocked 5H cannot be added to another pile.
		Assert.False(board.cardRules.CanAddCards(run.GetRange(1, 3), p[1], p[0]));

		// With ignoreArrangeCardForMagicCard set on 5H, refreshing the pile drops its "!" mark.
		run[1].ignoreArrangeCardForMagicCard = true;
		board.cardRules.UpdateCardsInteractableProperty(p[0]);
		Assert.Equal("_9S 5H 8D 7C", Show(p[0]));

		// The player's own move of 2C off the foundation is expected to be refused. An
		// UNDO-sourced move takes the card down anyway and drops the score to -1. A PLAYER_INPUT
		// move flagged as a rollback is accepted and carries 2C on to pile 2.
		Move(board, club.GetRange(1, 1), board.pileFoundations[CardSuit.CLUB], p[1]);
		board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(club[1], board.pileFoundations[CardSuit.CLUB], p[1], BoardChannel.MoveCardSource.UNDO));
		Assert.Equal(-1, board.player.gameData.score);
		board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(club[1], p[1], p[2], BoardChannel.MoveCardSource.PLAYER_INPUT, isRollback: true));
		Assert.Equal("2C", Show(p[2]));

		// After StopGame, even an UNDO move is ignored, so 2C stays on pile 2.
		EventBus.Instance.Publish(new GameChannel.StopGame());
		board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(club[1], p[2], p[1], BoardChannel.MoveCardSource.UNDO));
		Assert.Equal("2C", Show(p[2]));
	}

	[Fact]
	public void MovingPilesAreFreeUnlessReservedOrCarryingCards()
	{
		var board = New();
		// A reserved pile and a pile carrying a card are both skipped, so the first free pile goes
		// from 0 to 1 to 2. Once that card's view is in transit, the board reports busy, and pile
		// 1 counts as free again when includeViewInTransit is passed.
		board.pileMovingFamily[0].SetReserved("hint");
		Assert.Same(board.pileMovingFamily[1], board.GetFirstFreeMovingPile());
		var carried = Put(board, board.pileMovingFamily[1], "4H");
		Assert.Same(board.pileMovingFamily[2], board.GetFirstFreeMovingPile());
		carried[0].hasViewInTransit = true;
		Assert.True(board.IsBoardBusyWithAnimation());
		Assert.Same(board.pileMovingFamily[1], board.GetFirstFreeMovingPile(includeViewInTransit: true));
	}

	[Fact]
	public void GameResultComparesTheScoreWithTheBestOtherPlayer()
	{
		var me = new Player("Me");
		var rival = new Player("Rival");
		var weak = new Player("Weak");
		var players = new List<Player> { me, rival, weak };
		// A king is added to every foundation of the player's board before the results below are
		// read.
		var board = new SolitaireBoardModel(me, new ShuffleModel(1));
		foreach (var foundation in board.pileFoundations.Values)
			foundation.cards.Add(new Card(foundation.SuitType, CardValue.KING));
		// Sets the player's and the rival's scores, then judges the player against all three
		// players. The weak player keeps its default score throughout.
		System.Func<int, int, EndGameResult> result = (mine, theirs) =>
		{
			me.gameData.SetPlayerScore(mine);
			rival.gameData.SetPlayerScore(theirs);
			return new EndGameResult(me, players);
		};

		Assert.Equal(ResultType.Won4K, result(52, 30).GetResult());
		Assert.Equal(ResultType.Lost4K, new EndGameResult(rival, players).GetResult());
		Assert.Equal(ResultType.Draw, result(30, 30).GetResult());
		// Losing 19 to 22 gives a loss point difference of 3, the best other score minus the
		// player's.
		EndGameResult lost = result(19, 22);
		Assert.Equal(ResultType.Lost, lost.GetResult());
		Assert.Equal(3, lost.GetLossPointDifference());
		Assert.True(lost.IsAnyLose() && !lost.IsAnyWin());
		// Against only the weak player the rival wins, and passing true forces Forfeit. A rival
		// alone, with score 22, is judged Lost with a loss difference of 30.
		Assert.Equal(ResultType.Won, new EndGameResult(rival, new List<Player> { rival, weak }).GetResult());
		Assert.Equal(ResultType.Forfeit, new EndGameResult(me, players, true).GetResult());
		EndGameResult alone = new EndGameResult(rival, new List<Player> { rival });
		Assert.Equal(ResultType.Lost, alone.GetResult());
		Assert.Equal(30, alone.GetLossPointDifference());
	}
}

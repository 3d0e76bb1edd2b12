/*
 * Drives BoardMagicManager with repeated MagicActionEvent presses on a prepared board. It checks
 * which blocked card each press sends to a foundation or to the discard pile, and what each press
 * answers. It then checks a rival board, where a press only announces its card. Last, it checks
 * how BonusManager judges whether an opponent reached a foundation card first.
 */
using System.Collections.Generic;
using AlraVex;
using Xunit;
using static TestBoard;

public class MagicTests : GameTest
{
	[Fact]
	public void MagicSendsTheLowestBlockedCardOffAndBonusSeesOpponentsFoundations()
	{
		var board = New();
		var p = board.pilesTableau;
		// Per the assertions below, the AH, the second card placed here, is the first to leave;
		// first and second hold the placed cards in the order written.
		var first = Put(board, p[0], "_3S _AH 9C");
		var second = Put(board, p[1], "_AS 6D 10D");
		new BoardMagicManager().init(board.player);
		var answers = new List<bool>();
		// Each press calls this with whether the magic did anything, so answers gets one entry per
		// press, in order.
		BoardChannel.AtFinish answer = used => answers.Add(used);

		board.myBus.Publish(new BoardChannel.MagicActionEvent(answer));
		// TrimStart drops any leading '!' from the foundation text so only the card itself is
		// compared.
		Assert.Equal("AH", Show(board.pileFoundations[CardSuit.HEART]).TrimStart('!'));
		Assert.Equal("_3S 9C", Show(p[0]));
		Assert.False(first[1].ignoreArrangeCardForMagicCard);
		Assert.Equal(1, board.player.gameData.score);
		board.myBus.Publish(new BoardChannel.MagicActionEvent(answer));
		Assert.Same(second[0], board.pileFoundations[CardSuit.SPADE].GetLastCard());
		// The third and fourth presses send the 3S and the 6D, which no foundation takes yet, to
		// the discard pile.
		board.myBus.Publish(new BoardChannel.MagicActionEvent(answer));
		board.myBus.Publish(new BoardChannel.MagicActionEvent(answer));
		Assert.Equal(new[] { first[0], second[1] }, board.pileDiscard.cards);
		// Only the uncovered 9C and 10D remain, so the fifth press moves nothing and answers
		// false.
		board.myBus.Publish(new BoardChannel.MagicActionEvent(answer));
		Assert.Equal(new[] { true, true, true, true, false }, answers);

		// New(1, true) builds a board whose magic, as the checks show, announces its card through
		// WhichCardWillMoveWithMagic and leaves it in its pile, marked as in transit.
		var rival = New(1, true);
		var hidden = Put(rival, rival.pilesTableau[0], "_4H 7C");
		new BoardMagicManager().init(rival.player);
		BoardChannel.WhichCardWillMoveWithMagic picked = null;
		rival.myBus.AddListener<BoardChannel.WhichCardWillMoveWithMagic>(this, e => picked = e);
		rival.myBus.Publish(new BoardChannel.MagicActionEvent());
		Assert.Same(hidden[0], picked.cardToMoveWithMagic);
		Assert.Equal(CardSuit.HEART, picked.cardsuit);
		Assert.True(hidden[0].hasViewInTransit);
		Assert.Same(rival.pilesTableau[0], rival.cardModelToPileModel[hidden[0]]);
		// Its only blocked card is in flight: the press is answered, nothing sent.
		rival.myBus.Publish(new BoardChannel.MagicActionEvent(answer));
		Assert.False(answers[5]);

		var bonus = new BonusManager();
		bonus.Init(new List<Player> { board.player, rival.player });
		// The main board's player already put the AH on a foundation, so seen from the rival it
		// counts as scored first by an opponent; the two of hearts was never placed, and a
		// player's own ace does not count.
		Assert.True(bonus.HasOpponentScoredFirst(new Card(CardSuit.HEART, CardValue.ACE), rival.player));
		Assert.False(bonus.HasOpponentScoredFirst(new Card(CardSuit.HEART, CardValue.TWO), rival.player));
		Assert.False(bonus.HasOpponentScoredFirst(new Card(CardSuit.HEART, CardValue.ACE), board.player));
	}
}

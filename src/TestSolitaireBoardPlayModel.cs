/*
 * Scripted play-through for a test board. Once a BoardReadyTest event supplies the board model, a
 * coroutine waits and moves the top card of tableau pile 1 toward the spade foundation. It then
 * steps through the draw pile three times, pausing between steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlraVex;

public class TestSolitaireBoardPlayModel : Jalbelio.Base.MHBehaviour
{

    private SolitaireBoardModel board;

	// Use this for initialization
	private void Start () {
        base.Start();
        // The listener is registered only when Start runs, so a BoardReadyTest published earlier
        // is not seen.
        eventBus.AddListener<GameChannel.BoardReadyTest>(this, AtBoardReady);
	}

    public void AtBoardReady(GameChannel.BoardReadyTest e)
    {
        board = e.board;
        StartCoroutine(this.MyStart());
    }

    private IEnumerator MyStart()
    {
        List<Card> aceSpade = new List<Card>();
        // The card is captured before the delay, so the move uses pile 1's top card as it was when
        // the board became ready.
        aceSpade.Add(board.pilesTableau[1].GetLastCard());

        yield return StartCoroutine(this.Delay(4f));
        this.Log("AUTO PLAY", "Moving " + aceSpade[0] + " to foundation");
        yield return StartCoroutine(this.MoveCardTroughMovingPile(aceSpade, this.board.pilesTableau[1],this.board.pileFoundations[CardSuit.SPADE]));

        yield return StartCoroutine(this.Delay(2f));
        this.Log("AUTO PLAY", "Deck");
        yield return StartCoroutine(this.GoTroughDeck());

        yield return StartCoroutine(this.Delay(2f));
        this.Log("AUTO PLAY", "Deck");
        yield return StartCoroutine(this.GoTroughDeck());

        yield return StartCoroutine(this.Delay(2f));
        this.Log("AUTO PLAY", "Deck");
        yield return StartCoroutine(this.GoTroughDeck());
    }

    private IEnumerator MoveCardTroughMovingPile(List<Card> cards, CardPileModel fromPile, CardPileModel toPile)
    {
        yield break;
    }

    private IEnumerator GoTroughDeck()
    {
        // When the draw pile is empty but discards remain, a DeckReset marked as player input is
        // published, and the top card is read again after 4 seconds. With both piles empty the
        // coroutine ends without moving anything.
        Card card = this.board.pileDraw.GetLastCard();
        if (card == null) {
            bool areCardsInDiscardPile = this.board.pileDiscard.cards.Count > 0;
            if (areCardsInDiscardPile) {
                this.board.myBus.Publish(new BoardChannel.DeckReset(BoardChannel.MoveCardSource.PLAYER_INPUT       , false));
                yield return new WaitForSeconds(4f);
                card = this.board.pileDraw.GetLastCard();
            } else {
                yield break;
            }
        }
        List<Card> cards = new List<Card>();
        cards.Add(card);

        // The move is started without being yielded, so this coroutine finishes before the move
        // does.
        StartCoroutine(this.MoveCardTroughMovingPile(cards, this.board.pileDraw, this.board.pileDiscard));
    }
}

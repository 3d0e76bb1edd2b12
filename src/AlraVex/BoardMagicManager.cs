/*
 * Handles magic requests from the board's bus. When a tableau pile has a blocked card that is not
 * in transit, it picks the lowest-valued such card and sends it to its suit's foundation or to the
 * discard pile. With animations on, it marks the card in transit and publishes
 * WhichCardWillMoveWithMagic for a view to carry out the move; otherwise it publishes the move
 * itself. init must run before any event arrives, since it sets the board, and both buses drop
 * this object's listeners on StopGame.
 */
using System;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Currencies;
using UnityEngine;

namespace AlraVex
{
	public class BoardMagicManager: MHModel
	{
		protected SolitaireBoardModel board;
		public BoardMagicManager ()
		{
		}

		/// <summary>
		/// Sets the board before calling AttachListeners, so an override that adds listeners can
		/// already use board.
		/// </summary>
		public void init(Player player)
		{
			board = player.gameData.board;
			AttachListeners();
		}

		public virtual void AttachListeners()
		{
			board.myBus.AddListener<BoardChannel.MagicActionEvent>(this, AtMagicAction);
			EventBus.Instance.AddListener<GameChannel.StopGame>(this, AtStopGame);
		}

		/// <summary>
		/// The optional callback reports the outcome: true after UseMagic has run, false when
		/// CanUseMagic found nothing usable.
		/// </summary>
		public virtual void  AtMagicAction(BoardChannel.MagicActionEvent actionEv)
		{
			if (CanUseMagic())
			{
				// move the card if not in transit already
				UseMagic();
				if (actionEv.callback != null)
				{
					actionEv.callback(true);
				}
			}
			else
			{
				if (actionEv.callback != null)
				{
					actionEv.callback(false);
				}
			}
		}

		public bool CanUseMagic()
		{
			foreach (CardPileModel pile in board.pilesTableau)
			{
				// Magic is usable as long as any tableau pile has a blocked card that is not
				// already in transit.
				if (pile.GetBlockedCards().Exists(card => !card.hasViewInTransit))
				{
					return true;
				}
			}
			return false;
		}

		public void UseMagic()
		{
			Card card = GetNextCardForMagic();
			if (card == null)
			{
				// Reachable only when UseMagic is called without CanUseMagic reporting true.
				throw new UnityException("Either no available card to use at magic button press");
			}
			CardPileModel fromPile = board.cardModelToPileModel[card];
			CardSuit suit = card.Suit; 
			Logger.Info("UseMagic  - found card " + card + " in pile " + fromPile);
			// Set on both paths so arranging the pile leaves this card where it is. The
			// non-animated path clears the flag when it finishes; the animated path does not clear
			// it here.
			card.ignoreArrangeCardForMagicCard = true;
			if (board.moveWithAnimations)
			{
				card.hasViewInTransit = true;
				board.myBus.Publish(new BoardChannel.WhichCardWillMoveWithMagic(card, fromPile, suit));
			}
			else
			{
				UseMagicWithoutAnimation(card, fromPile, suit);
			}
		}

		/// <summary>
		/// The lowest Value wins, and on a tie the first card found in pile order is kept. An
		/// in-transit card is only logged when it would have become the pick. For example, with
		/// blocked cards 7 and then 5 (in transit), the 5 is logged and 7 is returned. The method
		/// returns null and warns when no card qualifies.
		/// </summary>
		public Card GetNextCardForMagic()
		{
			Card next = null;
			foreach (CardPileModel pile in board.pilesTableau)
			{
				foreach (Card parkedCard in pile.GetBlockedCards())
				{
					if (next == null || parkedCard.Value < next.Value)
					{
						if (parkedCard.hasViewInTransit)
							Log("Magic", "tried to move a card that is already in transit?!?!?");
						else
							next = parkedCard;
					}
				}
			}
			if (next == null)
			{
				Logger.Warn("Magic will be disabled - no unlocked cards in tableau found.");
			}
			return next;
		}

		private void UseMagicWithoutAnimation(Card card, CardPileModel fromPile, CardSuit suit)
		{
			card.TurnFaceUp(false); // change view to avoid "pop"s
			CardPileModel destinationPile = null;
			// Goes to the suit's foundation if the card rules accept it there; otherwise it goes
			// to the discard pile.
			if (board.cardRules.CanAddCards(card, board.pileFoundations[suit]))
			{
				destinationPile = board.pileFoundations[suit];
			} 
			else 
			{
				destinationPile = board.pileDiscard;
			}
			board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(card, fromPile, destinationPile, BoardChannel.MoveCardSource.MAGIC, false, false, false));
			card.ignoreArrangeCardForMagicCard = false;
		}

		/// <summary>
		/// A failure while removing listeners is logged, so stop-game handling continues.
		/// </summary>
		public void AtStopGame(GameChannel.StopGame e)
		{
			try
			{
				RemoveListeners();
			}
			catch(Exception x)
			{
				UnityEngine.Debug.LogException(x);
			}
		}	

		private void RemoveListeners()
		{
			board.myBus.RemoveAllListeners(this);
			EventBus.Instance.RemoveAllListeners(this);
		}
	}
}

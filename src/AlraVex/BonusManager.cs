/*
 * Answers whether any other player has already built a foundation up to or past a given card. Init
 * copies the players into its own list, and the check walks that list, skipping the player who
 * asks.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalbelio.Base;

namespace AlraVex
{
    public class BonusManager : MHModel
    {
        List<Player> playerList = new List<Player>();

        public BonusManager()
        {

        }

        public virtual void Init(List<Player> players)
        {
            foreach (Player p in players)
            {
                playerList.Add(p);
            }
        }

        // returns if the opponent already scored this card, if it doesn't return false
        public virtual bool HasOpponentScoredFirst(Card card, Player player)
        {
            bool opponentHasScored = false;
            foreach (Player p in playerList)
            {
                if (p == player) continue;
                CardSuit foundationsuit = card.Suit;
                    if (p.gameData.board == null) continue;
                    if (p.gameData.board.pileFoundations[foundationsuit].cards.Count == 0) continue;
                    // A top card equal to or higher than the card counts as scored. For example,
                    // an opponent's spade foundation topped by 5 makes a 3 of spades return true.
                    // Null boards and empty foundations are skipped.
                    if (p.gameData.board.pileFoundations[foundationsuit].GetLastCard().Value >= card.Value)
                    {
                        opponentHasScored = true;
                    }
            }
            return opponentHasScored;
        }
    }
}

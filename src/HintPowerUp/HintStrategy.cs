/*
 * Picks a single hint for the current board. It tries card moves first, then magic, drawing, a
 * deck reset and magic again, and returns null when none applies. Card moves are checked as groups
 * of ICondition objects built once in the constructor: moves to a foundation, then
 * tableau-to-tableau moves, then discard-to-tableau moves. Each check returns the first non-null
 * Hint that Evaluate gives over its pile pairs. A listener on the board bus keeps
 * magicStateEnabled in step with MagicStateEvent, so magic hints stop once magic is reported
 * disabled.
 */
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Navigation;
using AlraVex;

namespace HintPowerUp
{
	public class HintStrategy: MHModel
	{
		protected SolitaireBoardModel boardModel;
		protected ICondition[] foundationMoves;
		protected ICondition[] pileMoves;
		protected ICondition[] discardMoves;
		/// <summary>
		/// Starts true, so magic hints are offered until a MagicStateEvent says otherwise.
		/// </summary>
		protected bool magicStateEnabled = true;

		public HintStrategy(SolitaireBoardModel boardModel)
		{
			this.boardModel = boardModel;
			foundationMoves = new ICondition[] { 
				new HintCondition.CardsToFoundation(boardModel) };
			pileMoves = new ICondition[] { 
				new HintCondition.UnlockCardOrEmptySpace(boardModel), 
				new HintCondition.MoveKingFromPile(boardModel) };
			discardMoves = new ICondition[] {
				new HintCondition.MoveKingFromDiscard(boardModel), 
				new HintCondition.MoveCardFromDiscard(boardModel)
			};
			magicStateEnabled = true;
			boardModel.myBus.AddListener<BoardChannel.MagicStateEvent>(this, AtMagicStateEvent);
		}

	    private void AtMagicStateEvent(BoardChannel.MagicStateEvent e)
		{
			// Any state other than Enabled counts as disabled.
			magicStateEnabled = e.state == MagicPowerUp.MagicState.Enabled;
			Log("magicStateEnabled " + magicStateEnabled);
		}

		/// <summary>
		/// The order of the checks sets the priority. Example with no card move available: 2 flips
		/// since the last foundation move and magic enabled gives a magic hint. With 1 flip and 3
		/// cards in the draw pile, it gives a draw hint for the draw pile's last card. With draw 0
		/// and discard 5, it gives a deck reset. With draw 0 and discard 1, it gives magic if
		/// enabled, else null.
		/// </summary>
		public Hint getAvailableHint()
	    {
	        Hint hint = getAvailableCardMove();
	        if (hint != null)
	            return hint;
	        
	        // Needs at least two flips since the last foundation move.
	        if (boardModel.boardState.numFlipsSinceLastFoundationMove > 1 && magicStateEnabled)
	            return Hint.GetMagicHint();
	        
	        int discardPileCount = boardModel.pileDiscard.GetCardsCount();
	        int drawPileCount = boardModel.pileDraw.GetCardsCount();
	        if (drawPileCount >= 1)
	            return Hint.GetDrawHint(boardModel.pileDraw.GetLastCard(), boardModel.pileDraw, boardModel.pileDiscard);
	        
	        if (discardPileCount >= 2)
	            return Hint.GetDeckResetHint(boardModel.pileDraw);
	        
	        if (drawPileCount==0 && discardPileCount<=1 && magicStateEnabled)
	            return Hint.GetMagicHint();

			Log("getAvailableHint return NULL discard:" + discardPileCount + 
				" draw:" + drawPileCount + " magic state: " + magicStateEnabled);	        
			return null;
	    }

	    /// <summary>
	    /// Groups are tried in the order foundation, pile, discard, and conditions in array order
	    /// within each group. The first match ends the search.
	    /// </summary>
	    public Hint getAvailableCardMove()
	    {
	        Hint hint = null;
	        foreach(ICondition ruleCombination in foundationMoves)
			{
				hint = CheckFoundation(ruleCombination);
	            if (hint != null)
	                return hint;
	        }

			foreach(ICondition ruleCombination in pileMoves)
			{
				hint = CheckPile(ruleCombination);
	            if (hint != null)
	                return hint;
	        }
	        
			foreach (ICondition ruleCombination in discardMoves)
			{
				hint = CheckDiscard(ruleCombination);
	            if (hint != null)
	                return hint;
	        }
	        // Reached only when no condition matched, so hint is null here.
	        return hint;
	    }

		/// <summary>
		/// The discard pile is tried against every foundation before any tableau pile is, so a
		/// discard-to-foundation hint outranks a tableau-to-foundation one.
		/// </summary>
		protected Hint CheckFoundation(ICondition hintCondition)
		{
			foreach(CardPileModel pileFoundation in boardModel.pileFoundations.Values)
			{
				Hint hint = hintCondition.Evaluate(boardModel.pileDiscard, pileFoundation);
				if (hint != null)
					return hint;				
			}
				
			foreach (CardPileModel pileTableau in boardModel.pilesTableau)
			{
				foreach(CardPileModel pileFoundation in boardModel.pileFoundations.Values)
				{
					Hint hint = hintCondition.Evaluate(pileTableau, pileFoundation);
					if (hint != null)
						return hint;
				}
			}
			return null;
		}

		protected Hint CheckPile(ICondition hintCondition)
		{
			foreach (CardPileModel pileSrcTableau in boardModel.pilesTableau)
			{
				foreach (CardPileModel pileDstTableau in boardModel.pilesTableau)
				{
					// Skips pairing a pile with itself; each ordered pair of distinct piles is
					// evaluated once.
					if (pileSrcTableau != pileDstTableau)
					{
						Hint hint = hintCondition.Evaluate(pileSrcTableau, pileDstTableau);
						if (hint != null)
							return hint;
					}
				}
			}
			return null;
		}

		protected Hint CheckDiscard(ICondition hintCondition)
		{
			foreach (CardPileModel pileDstTableau in boardModel.pilesTableau)
			{
				Hint hint = hintCondition.Evaluate(boardModel.pileDiscard, pileDstTableau);
				if (hint != null)
					return hint;
			}
			return null;
		}
    }
}

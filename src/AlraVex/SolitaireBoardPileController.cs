/*
 * Turns the local board bus's highlight requests into highlight changes on the named cards and
 * piles, and clears every highlight on any touch. Init must run first, since it stores the view
 * model that the touch handler walks. Both listener sets are dropped when the game stops.
 */
using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// Lights and puts out the highlights of the board's cards and piles as hints ask; a touch on
	/// the board puts them all out.
	/// </summary>
	public class SolitaireBoardPileController : MHBehaviour
	{
		private SolitaireBoardKlondikeVM boardViewModel;
		private IEventBus boardBus;

		public void Init(SolitaireBoardKlondikeVM boardViewModel)
		{
			this.boardViewModel = boardViewModel;
			boardBus = boardViewModel.getModel().myBus;
			// Requests carry views, but the highlight state is set on the card model behind each
			// view.
			boardBus.AddListener<BoardChannel.RequestCardHighlight>(this, e => e.cardView.GetCard().SetHighlight(CardHighlight.HIGHLIGHTED));
			boardBus.AddListener<BoardChannel.RequestCardDehighlight>(this, e => e.cardView.GetCard().SetHighlight(CardHighlight.NOT_HIGHLIGHTED));
			boardBus.AddListener<BoardChannel.RequestPileHighlight>(this, e => e.pileView.GetComponent<CardPileHighlighter>().AtSelect());
			boardBus.AddListener<BoardChannel.RequestPileDehighlight>(this, e => e.pileView.GetComponent<CardPileHighlighter>().AtDeselect());
			boardBus.AddListener<BoardChannel.TouchCard>(this, AtTouchCard);
			EventBus.Instance.AddListener<GameChannel.StopGame>(this, AtStopGame);
		}

		/// <summary>
		/// Every card and pile that the view model maps is cleared, not just the touched one, so a
		/// hint lit before the touch goes out with it.
		/// </summary>
		private void AtTouchCard(BoardChannel.TouchCard e)
		{
			foreach (Card card in boardViewModel.cardModelToViewModel.Keys)
			{
				card.SetHighlight(CardHighlight.NOT_HIGHLIGHTED);
			}
			foreach (CardPileModel pile in boardViewModel.pileModelToViewModel.Keys)
			{
				pile.SetHighlight(PileHighlight.NOT_HIGHLIGHTED);
			}
		}

		/// <summary>
		/// Both buses drop this object, so a finished board's events no longer reach it.
		/// </summary>
		private void AtStopGame(GameChannel.StopGame e)
		{
			boardBus.RemoveAllListeners(this);
			EventBus.Instance.RemoveAllListeners(this);
		}
	}
}

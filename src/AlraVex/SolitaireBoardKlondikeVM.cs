/*
 * Abstract Unity view-model for a Klondike board that builds pile views from prefabs as each
 * attach event arrives, maps every pile and card model to its view, and relays card moves to those
 * views. The attach handlers must run before AtStartDeal, which checks that the maps and pile
 * views exist, initialises the plugins and starts the model's deal. Card views are created only by
 * GenerateCardsAfterDeal. Until it finishes, viewsCreated stays false and move events are ignored.
 * The two lookup dictionaries are never created here, so subclass code must assign them before any
 * handler runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Jalbelio.Base;

namespace AlraVex
{
	public abstract class SolitaireBoardKlondikeVM : LanmeLia
	{
		public CardPileViewModel pileDrawView;
		public CardPileViewModel pileDiscardView;
		public Dictionary<CardSuit,CardPileViewModel> pileFoundationsView;
		public List<CardPileViewModel> pilesTableauView;
		/// <summary>
		/// AtAttachedMovingLayer only allocates this list and adds nothing to it. AtStartDeal
		/// checks it for null as a sign that the moving-layer handler ran.
		/// </summary>
		public List<MovingPileModel> pileMovingFamilyView{get;private set;}
		
		/// <summary>
		/// Keys are every pile model registered by the attach handlers. GenerateCardsAfterDeal
		/// walks these keys to fill cards, and move events look up pile views through it.
		/// </summary>
		public Dictionary<CardPileModel,CardPileViewModel> pileModelToViewModel{get;protected set;}
		/// <summary>
		/// Filled by GenerateCardsAfterDeal and set to null by ReleaseObjectsToPools.
		/// </summary>
		public Dictionary<Card,CardViewModel> cardModelToViewModel{get;protected set;}

		public GameObject animationLayer{get;protected set;}

		protected SolitaireBoardViewPrefabs viewPrefabs;
		protected SolitaireBoardPileController pileController;
		protected SolitaireBoardPileAnimator pileAnimator;
		protected DeckDrawAfterReset deckDrawAfterReset;

		protected SolitaireBoardModel boardModel;

		public int touchCardBlockers = 0;

		public SolitaireBoardModel getModel()
		{
			return boardModel;
		}

		protected bool isEnabled = true;
		/// <summary>
		/// Set only once every pile has its card views. Both move handlers return early while it is
		/// false.
		/// </summary>
		bool viewsCreated = false;

		protected SolitaireBoardKlondikeVM()
		{
		}

		public abstract void Init ();

		public abstract void AttachModel(SolitaireBoardModel newBoardModel, GameModalKlondike gameModal = null);

		/// <summary>
		/// Needs boardModel to be set. The pile controller is initialised for every board, but the
		/// animator and the deck-draw helper only for the local player's board.
		/// </summary>
		protected void InitPlugins()
		{
			pileController.Init(this);
			if (boardModel.player.isLocalPlayer)
			{
				pileAnimator.solitaireBoardBus = boardModel.myBus;
				pileAnimator.Init();
				deckDrawAfterReset.AttachBoard(this);
			}
		}

		#region Attach Views
		public void AtAttachedFoundation(SolitaireChannel.AttachedFoundation e)
		{
			if (boardModel.player.isLocalPlayer)
				Log("SBVM","AtAttachedFoundation");

			pileFoundationsView = new Dictionary<CardSuit, CardPileViewModel>();
			// Builds one foundation view per CardSuit value and registers each view under its
			// model.
			foreach (CardSuit x in Enum.GetValues(typeof(CardSuit)))
			{
				pileFoundationsView[x] = viewPrefabs.FillFoundation(e.view, x);
				pileFoundationsView[x].AttachModel(boardModel.pileFoundations[x]);
				pileModelToViewModel[boardModel.pileFoundations[x]] = pileFoundationsView[x];
			}
		}

		public virtual void AtAttachedTableau(SolitaireChannel.AttachedTableau e)
		{
			if (boardModel.player.isLocalPlayer)
				Log("SBVM","AtAttachedTableau");

 			pilesTableauView = new List<CardPileViewModel>();

			// Index i both picks the tableau prefab slot and follows the model's pile order, so
			// view i shows model pile i.
			for (int i = 0; i < boardModel.pilesTableau.Count; ++i)
			{
				CardPileModel pileModel = boardModel.pilesTableau[i];
				CardPileViewModel pileViewModel = viewPrefabs.FillPileTableau(e.view, i);
				pileViewModel.AttachModel(pileModel);

				pilesTableauView.Add(pileViewModel);
				pileModelToViewModel[pileModel] = pileViewModel;
			}
		}

		public void AtAttachedDrawAndDiscard(SolitaireChannel.AttachedDrawAndDiscard e)
		{
			if (boardModel.player.isLocalPlayer) {
				Log("SBVM", "AtAttachedMovingLayer");
			}

			pileDrawView = viewPrefabs.FillPileDraw(e.view);
			if (pileDrawView == null) {
				throw new UnityException("BVM pileDrawView missing");
			}
			pileDrawView.AttachModel(boardModel.pileDraw);
			pileModelToViewModel[boardModel.pileDraw] = pileDrawView;

			// Gives the draw pile's touch component back-references, so taps on it reach this
			// board and this pile view.
			DrawTouchInput drawTouch = pileDrawView.gameObject.GetComponent<DrawTouchInput>();
			drawTouch.boardViewModel = this;
			drawTouch.pileViewModel = pileDrawView;

			pileDiscardView = viewPrefabs.FillPileDiscard(e.view);
			pileDiscardView.AttachModel(boardModel.pileDiscard);
			pileModelToViewModel[boardModel.pileDiscard] = pileDiscardView;
		}

		public virtual void AtAttachedMovingLayer(SolitaireChannel.AttachedMovingLayer e)
		{
			if (boardModel.player.isLocalPlayer)
				Log("SBVM","AtAttachedMovingLayer");
			
			// Only reserves capacity. Each moving pile's view is registered in
			// pileModelToViewModel instead.
			pileMovingFamilyView = new List<MovingPileModel>((int)boardModel.pileMovingFamilyCount);
			foreach (MovingPileModel movingPileModel in boardModel.pileMovingFamily)
			{
				CardPileViewModel movingPileViewModel = viewPrefabs.FillPileMoving(e.view);
				movingPileViewModel.AttachModel(movingPileModel);
				pileModelToViewModel[movingPileModel] = movingPileViewModel;
			}
		}

		/// <summary>
		/// For each registered pile, this creates card views in the model's card order, wires their
		/// input to this board's bus, then arranges them. It yields one frame per pile, so a board
		/// with 13 piles needs 13 frames before BoardGeneratedCards is published.
		/// </summary>
		public virtual IEnumerator GenerateCardsAfterDeal()
		{
			foreach (CardPileModel pileModel in pileModelToViewModel.Keys)
			{
				CardPileViewModel pileViewModel = pileModelToViewModel[pileModel];
				for (byte i = 0; i < pileModel.cards.Count; ++i)
				{
					CardViewModel cardViewModel = viewPrefabs.FillCard(pileViewModel.gameObject);
					cardViewModel.AttachModel(pileModel.cards[i]);
					cardModelToViewModel[pileModel.cards[i]] = cardViewModel;

					cardViewModel.gameObject.GetComponent<CardViewInput>().solitaireBoardBus = boardModel.myBus;
					cardViewModel.gameObject.GetComponent<CardViewInput>().boardViewModel = this;
					pileViewModel.AddCardView(cardViewModel);
				}
				// The pile is shown only after all its cards are added, and ForceArrangeCards lays
				// them out in one pass.
				pileViewModel.gameObject.SetActive(true);
				pileViewModel.canArrangeCards = true;
				pileViewModel.ForceArrangeCards();
				//wait a frame;
				yield return null;
			}
			
			boardModel.myBus.Publish(new BoardChannel.BoardGeneratedCards());
			// Set after publishing, so move events are handled from here on.
			viewsCreated = true;
		}

		#endregion Attach Views

		public void AtStartDeal(SolitaireChannel.StartDeal e)
		{
			if (boardModel.player.isLocalPlayer)
				Log("SBVM", "start deal");
			
			// Runs before the checks below, so boardModel must already be attached.
			InitPlugins();

			if (boardModel == null)
				throw new UnityException("SolitaireBoard received StartDeal but no model was attached");

			if (pileModelToViewModel == null || pileModelToViewModel.Count == 0)
				throw new UnityException("SolitaireBoard start deal but no model to views. Missing preinit?");
			
			// Only the local player's board is required to have moving, draw and discard views.
			if (boardModel.player.isLocalPlayer) {
				if (pileMovingFamilyView == null || pileDiscardView == null || pileDrawView == null) {
					throw new UnityException("SolitaireBoard start deal but no pile views. Missing preinit?");
				}
			}

			boardModel.StartDeal();

		}

		protected void AtGenerateCards(BoardChannel.GenerateCardsAfterDeal e)
		{
			// Spreads card creation over several frames instead of doing it all in this handler.
			StartCoroutine(GenerateCardsAfterDeal());
		}

		/// <summary>
		/// Shared buffer that each move reuses, so no new list is allocated per move.
		/// </summary>
		List<CardViewModel> cardViewsToMove = new List<CardViewModel>();

		public virtual void AtUpdateMoveCardViewsFromPileToPile(BoardChannel.UpdateMoveCardViewsFromPileToPile e)
		{
			if (!viewsCreated)
			{
				return;
			} else 
			{
				if (pileModelToViewModel == null || pileModelToViewModel.Count == 0)
					throw new UnityException("SBVM move card but missing pile views");
				
				if (cardModelToViewModel == null || cardModelToViewModel.Count == 0)
					throw new UnityException("SBVM move card but missing card views");
				
				cardViewsToMove.Clear();
				// Capacity is set after Clear because setting it below the current Count throws.
				cardViewsToMove.Capacity = e.sentCards.Count;
				foreach (Card item in e.sentCards)
				{
					cardViewsToMove.Add(cardModelToViewModel[item]);
				}
				
				// Views leave the source pile before joining the target, so no card view belongs
				// to both piles at once.
				pileModelToViewModel[e.fromPile].RemoveCardViews(cardViewsToMove);
				pileModelToViewModel[e.toPile].AddCardViews(cardViewsToMove);

				//When it happens on magic, readjust the first card to be on its position
				if (e.moveCardSource == BoardChannel.MoveCardSource.MAGIC && pileModelToViewModel[e.toPile].GetModel().pileType == CardPileType.Moving)
				{
					cardModelToViewModel[e.sentCards[0]].transform.localPosition = Vector3.zero;
				}
			}
		}

		public void AtMoveCardsFromPileToPileStart(BoardChannel.MoveCardsFromPileToPileStart e)
		{
			if (!viewsCreated)
			{
				return;
			} else
			{
				// Both piles and every card must belong to this board's model, or an exception
				// stops the move.
				if (!boardModel.isMyPile(e.fromPile)) 
				{
					throw new UnityException("MoveCardsFromPileToPileStart but the fromPile is not from this board"+boardModel.ToString()+" pile "+e.fromPile.ToString());
				}
				if (!boardModel.isMyPile(e.toPile))
				{
					throw new UnityException("MoveCardsFromPileToPileStart but the fromPile is not from this board"+boardModel.ToString()+" pile "+e.toPile.ToString());
				}
				
				// Adds this board's view models to the event, so card handlers and later listeners
				// need no lookup.
				e.fromPileVM = pileModelToViewModel[e.fromPile];
				e.toPileVM = pileModelToViewModel[e.toPile];
				e.sentCardsVM = new List<CardViewModel>(e.sentCards.Count);
				foreach (Card item in e.sentCards)
				{
					if (!boardModel.isMyCard(item))
					{
						throw new UnityException("MoveCardsFromPileToPileStart but Card is not from this board");
					}
					e.sentCardsVM.Add(cardModelToViewModel[item]);
				}
				//forward
				foreach (Card item in e.sentCards)
				{
					cardModelToViewModel[item].AtMoveCardsFromPileToPileStart(e);
				}
			}
		}

		public virtual void ReleaseObjectsToPools ()
		{
			// Any exception is logged rather than thrown. Releases after the failing one are
			// skipped, and the pile map is kept.
			try
			{
				foreach (CardViewModel cardViewModel in cardModelToViewModel.Values) {
					cardViewModel.ReleaseObject ();
				}
				cardModelToViewModel = null;

				foreach (CardPileViewModel pileViewModel in pileModelToViewModel.Values) {
					pileViewModel.ReleaseObject ();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// Clears sendWrongMoveEvent on every card model that has a view.
		/// </summary>
		protected void DisableWrongMoves()
		{
			//Disable wrong missed card out of move area
			foreach (Card item in cardModelToViewModel.Keys)
			{
				item.sendWrongMoveEvent = false;
			}
		}

		/// <summary>
		/// Subclasses decide which positions count as inside the board.
		/// </summary>
		public abstract bool isInBoundries(Vector3 position);
	}
}

/*
 * Places card views inside a pile's container. The deck variant puts every view at the container
 * origin. The pile variant cascades views downward using four step sizes derived from the card
 * height. These steps live in static fields, so every pile instance and subclass reads whatever
 * was computed last. Its layout also depends on the model's face-down and blocked counts, which
 * Calculations refreshes before positions are taken. The dynamic variant computes the same steps,
 * then shrinks them when the cascade would exceed a maximum height.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalbelio.Base;

namespace AlraVex
{
    /// <summary>
    /// Deck layout with no offsets: each view, and each incoming card, sits at the container
    /// origin.
    /// </summary>
    public class CardPileViewBehaviourDeck : MHModel, ICardPileViewBehaviour
    {
        protected CardPileViewModel pileVM;
        protected List<CardViewModel> views;

        public CardPileViewBehaviourDeck(List<CardViewModel> viewList, CardPileViewModel pileVM)
        {
            this.views = viewList;
            this.pileVM = pileVM;
        }

        public void Reset()
        {
            this.views = null;
            this.pileVM = null;
        }

        public void ArrangeCardViews()
        {
            foreach (CardViewModel view in views)
            {
                view.gameObject.transform.localPosition = Vector3.zero;
            }
        }

        public Vector3 GetNextVisibleCardLocalPosition()
        {
            return Vector3.zero;
        }
    }

	/// <summary>
	/// Cascading layout. facedownCards and faceupBlockedCards are current only right after
	/// Calculations, which both ArrangeCardViews and GetNextVisibleCardLocalPosition call before
	/// reading offsets.
	/// </summary>
	public class CardPileViewBehaviourPile : MHModel, ICardPileViewBehaviour
	{
		protected List<CardViewModel> views;
		protected CardPileType pileType;
		protected CardPileViewModel pileVM;

		protected byte facedownCards;
		protected byte faceupBlockedCards;


		/// <summary>
		/// Static, so they are shared by all pile layouts including the dynamic subclass; negative
		/// values place a card lower than the one before it.
		/// </summary>
		protected static float cardDownYOffsetPX = 0;
		protected static float cardUpBlockedYOffsetPX = 0;
		protected static float cardUpYOffsetPX = 0;
		protected static float secondUpCardYOffsetPX = 0;

		public CardPileViewBehaviourPile(List<CardViewModel> viewList, CardPileViewModel pileVM)
		{
			this.views = viewList;
			this.pileType = pileVM.GetModel().pileType;
			this.pileVM = pileVM;
		}

		public void Reset()
		{
			this.views = null;
			this.pileVM = null;
		}

		public void ArrangeCardViews()
		{
			// An empty pile has no view to measure the card height from, so nothing is placed.
			if (views.Count == 0)
			{
                return;
			}
			// Steps come from the first view's RectTransform height, then the counts are
			// refreshed, before any offset is read.
			CalculateOffsetsForCardView(views[0]);
            Calculations();
            int index = 0;
			foreach (CardViewModel view in views)
			{
				// A view under another parent is only logged; it is still positioned below.
				if (view.gameObject.transform.parent != pileVM.container)
				{
                    Debug.LogError("Card view found in views, but is not my child " + pileVM.GetModel().ToString() + " card " + view.GetCard().ToString());
				}
                // Flagged views keep their current position and sibling order but still use up an
                // index, so the next card is placed as if they had been laid out.
                if (view.GetCard().ignoreArrangeCardForMagicCard)
                {
                    index++;
                    continue;
                }
				// Sibling order follows list order, so in UI later cards draw over earlier ones.
				view.gameObject.transform.SetSiblingIndex(index);
                view.gameObject.transform.localPosition = new Vector3(GetXOffsetForCardView(index), GetYOffsetForCardView(index));
				index++;
			}
		}

        /// <summary>
        /// Base steps as fractions of card height: 0.1 for face-down cards, 0.3 for blocked and
        /// later face-up cards, and 0.5 for the gap before the second free face-up card.
        /// </summary>
        protected virtual void CalculateOffsetsForCardView(CardViewModel oneRandomCardView)
        {
            if (CardPileViewBehaviourPile.cardDownYOffsetPX > 0)
            {
                return;
            }
            float cardHeight = oneRandomCardView.gameObject.GetComponent<RectTransform>().sizeDelta.y;

            CardPileViewBehaviourPile.cardDownYOffsetPX = -(cardHeight * 0.1f);
            CardPileViewBehaviourPile.cardUpYOffsetPX =  -(cardHeight * 0.3f);
            CardPileViewBehaviourPile.cardUpBlockedYOffsetPX =  -(cardHeight * 0.3f);
            CardPileViewBehaviourPile.secondUpCardYOffsetPX = -(cardHeight * 0.5f);
        }


        protected virtual float GetXOffsetForCardView(int index)
		{
            return 0;
		}

		/// <summary>
		/// Offsets add up in bands. Face-down cards step by the down step and blocked face-up cards
		/// by the blocked step. The first free card sits right after them, the second adds the
		/// larger second-card step, and each later card adds the up step. With height 100, 2
		/// face-down and 1 blocked, indices 0 to 5 give 0, -10, -20, -50, -100 and -130.
		/// </summary>
		protected virtual float GetYOffsetForCardView(int index)
		{
            if (index == 0 || views.Count == 0)
            {
                return 0;
            }

            float facedownYOffset = CardPileViewBehaviourPile.cardDownYOffsetPX * facedownCards;
            float blockedYOffset = CardPileViewBehaviourPile.cardUpBlockedYOffsetPX * faceupBlockedCards;

            // before arrange stage 
            if (index < facedownCards)
            {
                return CardPileViewBehaviourPile.cardDownYOffsetPX * index;
            }
            // before arrange stage || before.. and blocked card(s) count
            else if (index < facedownCards + faceupBlockedCards)
            {
                return facedownYOffset + CardPileViewBehaviourPile.cardUpBlockedYOffsetPX * (index - facedownCards);
            }
            // before.. blocked card(s) && slightly reduced 1st card
            float facedownAndBlockedOffset = facedownYOffset + blockedYOffset;

            if (index == facedownCards + faceupBlockedCards)
            {
                return facedownAndBlockedOffset;
            }
            // blockedOffset && reduced 2nd card (or first, if there is no blockedOffset)
            else if (index == facedownCards + faceupBlockedCards + 1)
            {
                return facedownAndBlockedOffset + CardPileViewBehaviourPile.secondUpCardYOffsetPX;
            }

            // Position among the free cards past the second, starting at 1 for the third.
            byte notBlockedCardPosition = (byte)(index - facedownCards - faceupBlockedCards - 1);
            return facedownAndBlockedOffset + CardPileViewBehaviourPile.secondUpCardYOffsetPX + (CardPileViewBehaviourPile.cardUpYOffsetPX * notBlockedCardPosition);
        }

        /// <summary>
        /// Subtracting the face-down count from the model's blocked count gives the face-up blocked
        /// cards; for example, 3 blocked and 2 face-down give 1.
        /// </summary>
        private void Calculations()
        {
            facedownCards = pileVM.GetModel().GetFaceDownCardsCount();
            faceupBlockedCards = (byte)(pileVM.GetModel().GetBlockedCardsCount() - facedownCards);
        }

        /// <summary>
        /// Position should be correct, until 1st card added to pile (before that, no cards exist to get params from)
        /// </summary>
        /// <returns>The next visible card local position.</returns>
        public Vector3 GetNextVisibleCardLocalPosition()
        {
            // recalculate everything for the current state of views (+next card added)
            Calculations();
            // views.Count is the index the next card would take, so this is the slot just past the
            // last card.
            return new Vector3(GetXOffsetForCardView(views.Count), GetYOffsetForCardView(views.Count));
        }
    }

    /// <summary>
	/// Shrinks pile gap if it reaches given max height 
    /// </summary>
	public class CardPileViewBehaviourPileDynamic : CardPileViewBehaviourPile
	{
		/// <summary>
		/// Height limit, in the same units as RectTransform sizeDelta, against which the whole
		/// cascade is measured.
		/// </summary>
		protected float maxHeightForTableau;

		protected float heightReservedForFaceDown;
		protected float heightReservedForSelected;
		protected float heightReservedForAllFaceUpNotSelected;

        /// <summary>
        /// Chooses 0.5 over 0.3 of card height for the second-card gap, and 0.4 once shrinking
        /// applies.
        /// </summary>
        protected bool firstCardMoreSpace;

        public CardPileViewBehaviourPileDynamic(List<CardViewModel> viewList, CardPileViewModel pileVM, float maxHeightForTableau, bool firstCardMoreSpace = true) : base(viewList, pileVM)
		{
			this.maxHeightForTableau = maxHeightForTableau;
            this.firstCardMoreSpace = firstCardMoreSpace;
		}

        protected override void CalculateOffsetsForCardView(CardViewModel oneRandomCardView)
        {
            if (CardPileViewBehaviourPile.cardDownYOffsetPX > 0)
            {
                return;
            }

            float cardHeight = oneRandomCardView.gameObject.GetComponent<RectTransform>().sizeDelta.y;

            int facedownCardsForCalculations = 0;
            int notBlockedCardsForCalculations = 0;
            int hasSelected = 0;

    		float divForSelected = 0.3f;
            if(firstCardMoreSpace)
            {
                divForSelected = 0.5f;
            }

            CardPileViewBehaviourPile.cardDownYOffsetPX = -(cardHeight * 0.1f);
            CardPileViewBehaviourPile.cardUpYOffsetPX = -(cardHeight * 0.3f);
            CardPileViewBehaviourPile.cardUpBlockedYOffsetPX = -(cardHeight * 0.3f);
			CardPileViewBehaviourPile.secondUpCardYOffsetPX = -(cardHeight * divForSelected);

            // For this estimate, every blocked card, face-up or not, is budgeted at the face-down
            // step.
            facedownCardsForCalculations = pileVM.GetModel().GetBlockedCardsCount();
            notBlockedCardsForCalculations = pileVM.GetModel().GetCardsCount() - facedownCardsForCalculations;

            // A selection gap is budgeted only with at least two free cards. The decrement then
            // leaves the number of up steps, since the first free card is covered by cardHeight.
            hasSelected = (notBlockedCardsForCalculations > 1) ? 1 : 0; // extra height is needed for selected card
            notBlockedCardsForCalculations--;
            float totalHeight = cardHeight + Mathf.Abs(CardPileViewBehaviourPile.cardUpYOffsetPX) * notBlockedCardsForCalculations;

            totalHeight += Mathf.Abs(CardPileViewBehaviourPile.cardDownYOffsetPX) * facedownCardsForCalculations; // hidden cards on top 
            totalHeight += Mathf.Abs(CardPileViewBehaviourPile.secondUpCardYOffsetPX) * hasSelected; // selected card

            // Example: height 100, 10 cards, 4 blocked, firstCardMoreSpace set gives 100 + 30*5 +
            // 10*4 + 50 = 340. With a 300 limit, the down step becomes -5 and the second-card gap
            // -40. The 140 left is split over 5 steps, so the up step becomes -28.
            if (totalHeight > maxHeightForTableau)
            {                
    			if (firstCardMoreSpace) {
    				divForSelected = 0.4f;
    			}

                CardPileViewBehaviourPile.cardDownYOffsetPX = -(cardHeight * 0.05f);
                heightReservedForFaceDown = Mathf.Abs(CardPileViewBehaviourPile.cardDownYOffsetPX) * facedownCardsForCalculations; // hidden cards on top

                CardPileViewBehaviourPile.secondUpCardYOffsetPX = -(cardHeight * divForSelected);
                heightReservedForSelected = Mathf.Abs(CardPileViewBehaviourPile.secondUpCardYOffsetPX);

                // Face-up cards share what is left after the card, face-down gaps and selected
                // gap; with 0 or 1 unblocked card there is nothing to share and the step stays.
                heightReservedForAllFaceUpNotSelected = maxHeightForTableau - heightReservedForFaceDown - heightReservedForSelected - cardHeight;
                if (notBlockedCardsForCalculations > 0)
                {
                    CardPileViewBehaviourPile.cardUpYOffsetPX = - heightReservedForAllFaceUpNotSelected / (notBlockedCardsForCalculations);
                }
            }
        }
    }
}

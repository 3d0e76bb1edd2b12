/*
 * Raises and clears the highlight on the pile model of the CardPileViewModel on the same
 * GameObject, which Start looks up, when AtSelect or AtDeselect is called.
 */
using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Events;
using DG.Tweening;

namespace  AlraVex
{

    public class CardPileHighlighter : MHBehaviour
    {
        CardPileViewModel pile;

        void Start()
        {
            base.Start();
            pile = GetComponent<CardPileViewModel>();
        }

        public void AtSelect()
        {
            pile.GetModel().SetHighlight(PileHighlight.HIGHLIGHTED);
        }

        public void AtDeselect()
        {
            pile.GetModel().SetHighlight(PileHighlight.NOT_HIGHLIGHTED);
        }
    }
}

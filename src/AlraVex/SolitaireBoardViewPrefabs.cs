/*
 * Supplies the prefabs for board piles and cards, and spawns pooled instances of them into a
 * layout. Each Fill method takes an object from PoolManager, parents it under the expected child
 * of the given object, and resets its local position, scale and rotation. It then returns the
 * object's view model component. Awake loads any prefabs not set in the inspector from resources,
 * and the Fill methods rely on those fields being filled.
 */
using UnityEngine;
using System;
using Jalbelio.MHResources;

namespace AlraVex
{
    public class SolitaireBoardViewPrefabs : Jalbelio.Base.MHBehaviour
    {
        public CardPileViewModel pileDiscardPrefab, pileDrawPrefab, pileFoundationPrefab, pileTableauPrefab, pileMovingPrefab;
        public CardViewModel cardPrefab;

        private void Awake()
        {
            // The discard prefab field decides the fallback. When it is unset, one loaded Pile
            // prefab is assigned to all five pile fields, replacing any of the other four that
            // were set. The card prefab is checked on its own.
            if (pileDiscardPrefab == null) {
                CardPileViewModel p = ResourceLoader.LoadPrefab("Pile", "Pile", null).GetComponent<CardPileViewModel>();
                pileDiscardPrefab = p;
                pileDrawPrefab = p;
                pileFoundationPrefab = p;
                pileTableauPrefab = p;
                pileMovingPrefab = p;
            }
            if (cardPrefab == null) {
                cardPrefab = ResourceLoader.LoadPrefab("Card", "Card", null).GetComponent<CardViewModel>();
            }
        }

        /// <summary>
        /// Spawns the draw pile from the pool under the "Draw" child.
        /// </summary>
        public CardPileViewModel FillPileDraw(GameObject drawAndDiscardInsertableGO)
        {
            GameObject pileGO = PoolManager.SpawnObject(pileDrawPrefab.gameObject);
            // The pile is spawned before the Draw child is looked up, and a missing child raises
            // UnityException. The Discard, foundation and tableau methods follow the same order.
            GameObject attachTo = drawAndDiscardInsertableGO.transform.Find("Draw")?.gameObject;
            if (attachTo == null)
                throw new UnityException("Cannot find Draw child in drawAndDiscardInsertableGO");
            pileGO.transform.SetParent(attachTo.transform);
            GameObjectHelper.ResetLocalPositionScaleRotation(pileGO, false);
            return pileGO.GetComponent<CardPileViewModel>();
        }

        public CardPileViewModel FillPileDiscard(GameObject drawAndDiscardInsertableGO)
        {
            GameObject pileGO = PoolManager.SpawnObject(pileDiscardPrefab.gameObject);
            GameObject attachTo = drawAndDiscardInsertableGO.transform.Find("Discard")?.gameObject;
            if (attachTo == null)
                throw new UnityException("Cannot find Discard child in drawAndDiscardInsertableGO");
            pileGO.transform.SetParent(attachTo.transform);
            GameObjectHelper.ResetLocalPositionScaleRotation(pileGO, false);
            return pileGO.GetComponent<CardPileViewModel>();
        }

        public CardViewModel FillCard(GameObject father)
        {
            GameObject cardGO = PoolManager.SpawnObject(cardPrefab.gameObject);
            // Unlike the pile methods, the card goes directly under the given father with no
            // named-child lookup. It is parented with worldPositionStays false.
            cardGO.transform.SetParent(father.transform, false);
            GameObjectHelper.ResetLocalPositionScaleRotation(cardGO, false);
            return cardGO.GetComponent<CardViewModel>();
        }

        public CardPileViewModel FillFoundation(GameObject AttachedFoundationInsertableGO, CardSuit foundationSuit)
        {
            // The child name is Pile_ followed by the suit's entry in CardDebug.CardSuitVerbose.
            // The foundation object therefore needs one such child for each suit requested.
            String pileName = "Pile_" + CardDebug.CardSuitVerbose[foundationSuit];
            GameObject pileGO = PoolManager.SpawnObject(pileFoundationPrefab.gameObject);
            GameObject attachTo = AttachedFoundationInsertableGO.transform.Find(pileName)?.gameObject;
            if (attachTo == null)
                throw new UnityException("Cannot find " + pileName + " child in AttachedFoundationInsertableGO");
            pileGO.transform.SetParent(attachTo.transform);
            GameObjectHelper.ResetLocalPositionScaleRotation(pileGO, false);
            return pileGO.GetComponent<CardPileViewModel>();
        }

        public CardPileViewModel FillPileTableau(GameObject AttachedTableauInsertableGO, int pileIndex)
        {
            // Tableau children are numbered with no separator; for example, pileIndex 3 looks for
            // a child named Pile3.
            String pileName = "Pile" + pileIndex;
            GameObject pileGO = PoolManager.SpawnObject(pileTableauPrefab.gameObject);
            GameObject attachTo = AttachedTableauInsertableGO.transform.Find(pileName)?.gameObject;
            if (attachTo == null)
                throw new UnityException("Cannot find " + pileName + " child in AttachedTableauInsertableGO");
            pileGO.transform.SetParent(attachTo.transform);
            GameObjectHelper.ResetLocalPositionScaleRotation(pileGO, false);
            return pileGO.GetComponent<CardPileViewModel>();
        }

        public CardPileViewModel FillPileMoving(GameObject movingPileInsertableGO)
        {
            GameObject pileGO = PoolManager.SpawnObject(pileMovingPrefab.gameObject);
            // There is no child lookup here: the moving pile goes straight under the given object,
            // so this method raises no missing-child exception.
            GameObject attachTo = movingPileInsertableGO;
            pileGO.transform.SetParent(attachTo.transform);
            GameObjectHelper.ResetLocalPositionScaleRotation(pileGO, false);
            return pileGO.GetComponent<CardPileViewModel>();
        }


    }
}

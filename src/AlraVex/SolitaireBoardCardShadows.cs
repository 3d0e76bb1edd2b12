/*
 * Draws a resizable shadow under dragged cards. The board component warms a shared pool once, then
 * waits for a game start to learn the board bus. Later AddShadow and RemoveShadow events on that
 * bus create and retire shadows. Each shadow takes its start size from the given bounds and tweens
 * larger. Until it is hidden, it follows its target's position every frame. Shadows are keyed by
 * card, so each card can hold one active shadow at a time.
 */
namespace AlraVex
{
    using DG.Tweening;
    using Jalbelio.Base;
    using Jalbelio.Events;
    using Jalbelio.MHResources;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Pooled shadow view that grows from the card's bounds and tracks a moving transform.
    /// </summary>
    public class CardShadow : MHBehaviour, IPoolRelease
    {
        public RectTransform rectTransform;

        private Transform target;

        /// <summary>
        /// Scale applied to the width and to the card-height part of the shadow; 1.3 makes those
        /// parts 30% larger.
        /// </summary>
        private float targetSize = 1.3f;
        private float animationDuration = 0.5f;
        /// <summary>
        /// Height of one card, in the same units as the bounds; only this part of the height is
        /// scaled.
        /// </summary>
        private float cardHeight = 201f;

        private void Start()
        {
            base.Start();
        }

        public void Show(Bounds bounds, Transform target)
        {
            this.target = target;

            // Takes the bounds centre as the starting position; LateUpdate then keeps moving it to
            // the target's position.
            transform.position = bounds.center;

            rectTransform.sizeDelta = 2 * bounds.extents;

            // Extra height below one card stays unscaled. Bounds of extents (50, 150) give a size
            // of (100, 300) and a target of (130, 300 − 201 + 261.3 = 360.3).
            Vector2 newSize = new Vector2(rectTransform.sizeDelta.x * targetSize, rectTransform.sizeDelta.y - cardHeight + cardHeight * targetSize);

            rectTransform.DOSizeDelta(newSize, animationDuration);
        }

        public void Hide()
        {
            target = null;

            // Restores the scale before the object goes back to the pool, so the next spawn starts
            // from one.
            rectTransform.localScale = Vector3.one;

            ReleaseObject();
        }

        public void ReleaseObject()
        {
            // Kills the running size tween first, so a pooled object is not resized after release.
            rectTransform.DOKill();
            PoolManager.ReleaseObject(gameObject);
        }

        /// <summary>
        /// Runs after other updates in the frame, so the shadow uses the target's final position
        /// for that frame.
        /// </summary>
        private void LateUpdate()
        {
            if(target == null)
            {
                return;
            }

            transform.position = target.position;
        }
    }

    public class SolitaireBoardCardShadows : MHBehaviour
	{
		private const string TAG = "SolitaireBoardShadow";

        protected IEventBus userBoardBus;

        /// <summary>
        /// One shadow per card; AtAddShadow uses Add, so a second AddShadow for the same card
        /// throws.
        /// </summary>
        protected Dictionary<Card, CardShadow> activeShadows = new Dictionary<Card, CardShadow>();

        protected GameObject shadowPrefab
        {
            get { return ResourceLoader.LoadPrefab("Card", "CardShadow"); }
        }

        private void Start()
        {
            base.Start();

            AddListeners();
            InitPool();
        }

        private void OnDestroy()
        {
            eventBus.RemoveAllListeners(this);

            if (userBoardBus != null)
            {
                userBoardBus.RemoveAllListeners(this);
            }

            foreach (KeyValuePair<Card, CardShadow> shadow in activeShadows)
            {
                // Returns every active shadow to the pool when the board goes away.
                shadow.Value.ReleaseObject();
            }
        }

        private void AddListeners()
        {
            eventBus.AddListener<GameChannel.StartGame>(this, AtGameStart);
        }

        private void AtGameStart(GameChannel.StartGame e)
        {
            // Each game start swaps in the new board bus and registers the shadow handlers on it.
            userBoardBus = e.boardBus;

            userBoardBus.AddListener<SolitaireBoardCardShadowsChannel.AddShadow>(this, AtAddShadow);
            userBoardBus.AddListener<SolitaireBoardCardShadowsChannel.RemoveShadow>(this, AtRemoveShadow);
        }

        /// <summary>
        /// Static, so only the first instance warms the pool; later instances reuse the 10 pre-made
        /// shadows.
        /// </summary>
        private static bool hasPool = false;
        private void InitPool()
        {
            if (hasPool)
            {
                return;
            }

            PoolManager.WarmPool(shadowPrefab, 10);

            hasPool = true;
        }

        private void AtAddShadow(SolitaireBoardCardShadowsChannel.AddShadow e)
        {
            GameObject go = PoolManager.SpawnObject(shadowPrefab);

            if (go == null)
            {
                this.Log(TAG, "Could not create shadow!");
                return;
            }

            go.SetActive(true);
            // Parents the shadow to this board, then resets its local transform before sizing.
            go.transform.SetParent(transform);

            GameObjectHelper.ResetLocalPositionScaleRotation(go, false);

            CardShadow cardShadow = go.GetComponent<CardShadow>();

            activeShadows.Add(e.card, cardShadow);

            cardShadow.Show(e.shadowBounds, e.target);
        }

        private void AtRemoveShadow(SolitaireBoardCardShadowsChannel.RemoveShadow e)
        {
            if (!activeShadows.ContainsKey(e.card))
            {
                this.Log(TAG, "Remove shadow for card " + e.card + " but no shadow found!");
                return;
            }

            // Hide releases the shadow to the pool, so the entry is removed right after to avoid a
            // stale reference.
            activeShadows[e.card].Hide();

            activeShadows.Remove(e.card);
        }
    }

	public class SolitaireBoardCardShadowsChannel : GameEvent
	{
        public class AddShadow : SolitaireBoardCardShadowsChannel
        {
            //This bounds should contain only dragable part of card for shadow to fit it
            public Bounds shadowBounds;

            public Card card;

            public Transform target;

            public AddShadow(Card card, Bounds bounds, Transform target)
            {
                this.shadowBounds = bounds;
                this.card = card;
                this.target = target;
            }
        }

        public class RemoveShadow : SolitaireBoardCardShadowsChannel
        {
            public Card card;

            public RemoveShadow(Card card)
            {
                this.card = card;
            }
        }
	}
}

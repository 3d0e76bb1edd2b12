/*
 * Drives a leaderboard panel that shows the rows from modalRanks3 and animates the user's rank
 * change. Init caches named children, indexes row views by their after-animation order along with
 * their starting local positions, and subscribes for a LeaderboardBase provider. Once one arrives,
 * AutoUpdate runs, and runs again on every RankUpdate; it shows the no-data panel, the no-wins
 * panel, or calls PrearrangeSlotsPosition and then shows the elements. PrearrangeSlotsPosition
 * places each row at its before-animation slot and must run before TriggerSlotDragAnimation.
 * TriggerSlotDragAnimation tweens rows to their after-animation slots with DOTween and raises
 * AtSlotAnimationsFinished when every sequence has completed.
 */
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Leaderboard;
using Jalbelio.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace AlraVex
{
    [DisallowMultipleComponent]
    public class LeaderboardRanksViewModel : MHBehaviour
    {
        /// <summary>
        /// Selects which leaderboard every ldb query in this class reads.
        /// </summary>
        public LeaderboardTypes.Types type;
        public LeaderboardBase ldb { get; private set; }
        protected Animator animator = null;
        protected GameObject elements = null;
        protected GameObject errorNoWins = null;
        protected GameObject errorNoData = null;
        protected GameObject highlightObject = null;
        protected GameObject winOnlyUIElements = null;
        protected GameObject swipeHint = null;

        protected GameObject parentForSwipeRows = null;
        protected bool hadSwipeAnimation = false;

        /// <summary>
        /// Keyed by each row view's orderInModalAfterAnim and filled once in Init. Row data picks
        /// its view by its after order, so the view keyed n always finishes its animation at slot
        /// n.
        /// </summary>
        public Dictionary<int, LeaderboardRankRowViewModel> slotsByOrderAfterAnim = new Dictionary<int, LeaderboardRankRowViewModel>();
        /// <summary>
        /// Local positions captured in Init before anything moves, used as slot targets: a row
        /// starts at the entry for its before order and moves to the entry for its after order.
        /// </summary>
        public Dictionary<int, Vector3> slotsOriginalLocalPositions = new Dictionary<int, Vector3>();
        /// <summary>
        /// Indexed by the user's orderInModalBeforeAnim in GetUserAvatarOriginalPosition, so with
        /// three entries that order must be 0, 1 or 2.
        /// </summary>
        [SerializeField]
        public List<Vector3> slotsAvatarsFinalPositions = new List<Vector3>() {
            new Vector3(-121.4f, 566f,0),
            new Vector3(-121.4f, 292.8f,0),
            new Vector3(-121.4f, 22.2f,0),
        };
        /// <summary>
        /// Pool of avatar indexes still free for dummy players in the current
        /// PrearrangeSlotsPosition pass; cleared at the start of each pass and drained by
        /// GetUniqueDefaultAvatar.
        /// </summary>
        protected List<int> defaultAvatarIndexesNotUsed = new List<int>(3);
        protected int availableNrOfAvatars = 4;
        /// <summary>
        /// Sequences still running. SlotDragAnimationFinished removes each one and raises
        /// AtSlotAnimationsFinished when the list becomes empty.
        /// </summary>
        protected List<Sequence> activeAnimations = new List<Sequence>();
		public UnityEvent AtSlotAnimationsFinished;
		public UnityEvent AtEnterAnimationFinished;
        public UnityEvent AtExitAnimationFinished;
        /// <summary>
        /// userRow and userRowView are set in PrearrangeSlotsPosition when a row has isUser. They
        /// stay null until then, which GetUserAvatarOriginalPosition and SetUserAvatarVisibility
        /// check.
        /// </summary>
        protected LeaderboardRanksRow userRow = null;
        protected LeaderboardRankRowViewModel userRowView = null;
        public virtual void Init(){
			// These children must exist under these exact names; Transform.Find returns null
			// otherwise, and the .gameObject access then throws.
			elements = transform.Find("Elements").gameObject;
			errorNoWins = transform.Find("ErrorNoWins").gameObject;
			errorNoData = transform.Find("ErrorNoData").gameObject;

			highlightObject = elements.transform.Find("Highlight").gameObject;
			winOnlyUIElements = elements.transform.Find("Win").gameObject;

            // Only the first LeaderboardAnimationsCallbacks found, inactive children included, has
            // its enter and exit events forwarded to this component's events.
            var callbacks = this.GetComponentsInChildren<LeaderboardAnimationsCallbacks>(true);
            callbacks[0].AtEnterAnimationFinished.AddListener(() => this.AtEnterAnimationFinished.Invoke());
            callbacks[0].AtExitAnimationFinished.AddListener(() => this.AtExitAnimationFinished.Invoke());
            // Inactive rows are included. Two rows with the same orderInModalAfterAnim share one
            // key, so the one found later replaces the earlier.
            foreach (var rowView in this.GetComponentsInChildren<LeaderboardRankRowViewModel>(true))
            {
                slotsByOrderAfterAnim[rowView.orderInModalAfterAnim] = rowView;
                slotsOriginalLocalPositions[rowView.orderInModalAfterAnim] = rowView.gameObject.transform.localPosition;
            }

			animator = elements.GetComponent<Animator>();

            EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<LeaderboardBase>>(this, AtLeaderboardManager);

			// ldb is assigned only in AtLeaderboardManager; if it is still null after subscribing,
			// the no-data panel is shown.
			if (ldb == null) {
				Logger.Error ("LDB noone responded to provider LeaderboardBase");
                ShowErrorNoData();
			}
		}
        /// <summary>
        /// Stores the provider and refreshes at once, then subscribes to RankUpdate so later rank
        /// changes also go through AutoUpdate.
        /// </summary>
        public virtual void AtLeaderboardManager(StickyChannel.ProviderRequestAsync<LeaderboardBase> ev)
        {
            this.ldb = ev.instance;
            this.AutoUpdate();
            EventBus.Instance.AddListener<LeaderboardChannel.RankUpdate>(this, AtRankUpdate);
        }
        /// <summary>
        /// Each of the three Show methods leaves exactly one of elements, errorNoWins and
        /// errorNoData active.
        /// </summary>
        public virtual void ShowErrorNoData()
        {
            elements.SetActive(false);
            errorNoWins.SetActive(false);
            errorNoData.SetActive(true);
        }
        public bool IsErrorNoDataActiveOnScreen()
        {
            return errorNoData.activeInHierarchy;
        }
        public virtual void ShowErrorNoWins()
        {
            elements.SetActive(false);
            errorNoWins.SetActive(true);
            errorNoData.SetActive(false);
        }
        public bool IsErrorNoWinsActiveOnScreen()
        {
            return errorNoWins.activeInHierarchy;
        }
        public virtual void ShowElements()
        {
            elements.SetActive(true);
            errorNoWins.SetActive(false);
            errorNoData.SetActive(false);
        }

        /// <summary>
        /// Moves two row views under frontTransform: the one keyed by the user's before order and
        /// the one keyed by the user's after order. It records the after row's parent so
        /// SwipeAnimationFinished can put both back. Needs userRow, so PrearrangeSlotsPosition must
        /// have run first.
        /// </summary>
        public void ChangeParentForRowsToSwipe(Transform frontTransform)
        {
            var swipeRow = slotsByOrderAfterAnim[userRow.orderInModalBeforeAnim];
            var swipeToRow = slotsByOrderAfterAnim[userRow.orderInModalAfterAnim];
            parentForSwipeRows = swipeToRow.transform.parent.gameObject;
            swipeRow.transform.SetParent(frontTransform);
            swipeToRow.transform.SetParent(frontTransform);
            hadSwipeAnimation = true;

        }
        /// <summary>
        /// Does nothing until ChangeParentForRowsToSwipe has run; after that, both rows return to
        /// the parent recorded there.
        /// </summary>
        protected void SwipeAnimationFinished()
        {
            if (!hadSwipeAnimation)
            {
                return;
            }
            var swipeRow = slotsByOrderAfterAnim[userRow.orderInModalBeforeAnim];
            var swipeToRow = slotsByOrderAfterAnim[userRow.orderInModalAfterAnim];
            swipeRow.transform.SetParent(parentForSwipeRows.transform);
            swipeToRow.transform.SetParent(parentForSwipeRows.transform);
        }
        //=========================Animations==========================
        public void SparkleMe()
        {
            AnimationHelper.StartAllAnimationsInChildren(highlightObject, "HIGHLIGHT_RANKS_UP");
        }
        public virtual void TriggerSlotDragAnimation()
        {
            // Swipe rows are restored first, so they are tweened under their usual parent.
            SwipeAnimationFinished();
            // With no provider or no ranks for type nothing animates, and the finished event is
            // raised directly so listeners are not left waiting.
            if (ldb == null || !ldb.HasRanksFor(type))
            {
				AtSlotAnimationsFinished.Invoke();
                return;
            }
            TriggerSlotDragAnimationForRows(ldb.GetLatestRank(type).modalRanks3);
        }
        protected void TriggerSlotDragAnimationForRows(List<LeaderboardRanksRow> ranksToAnimate)
        {
            
            // Timeline for the user's row, in seconds from start: a 0.5 wait, then the move from
            // 0.5 to 0.85 (resizeTotalTime 0.35). Scaling to 1.2 runs from 0.5 to 0.78 and back to
            // 1 from 0.78 to 0.85, overlapping the move. Data refresh and highlight happen at
            // 0.85, and the sequence completes at 1.85 after the 1.0 pause. Other moved rows wait
            // 0.5, move for 0.3 and complete at 0.8.
            var preMoveDelay = 0.5f;
            var moveAndResize = 0.28f;
            var stableResize = 0.07f;
            var resizeTotalTime = moveAndResize + stableResize;
            var moveTime = 0.3f;
            var moveResizedFinishDelay = 1.0f;
            var transformResizeScale = new Vector3(1.2f, 1.2f);

            foreach (var item in ranksToAnimate)
            {
                // The view keyed by the after order is the one PrearrangeSlotsPosition placed at
                // the before slot, so moving it to the after slot's original position completes
                // the rank change.
                var rowView = slotsByOrderAfterAnim[item.orderInModalAfterAnim];
                var isPlayer = item.isUser;
                Log("LDB vm", "Animate row " + item.orderInModalBeforeAnim + " to " + item.orderInModalAfterAnim);
                var seq = DOTween.Sequence();

                if (item.orderInModalBeforeAnim != item.orderInModalAfterAnim)
                {
                    seq.AppendInterval(preMoveDelay);
                    if (isPlayer)
                    {
                        Vector3 moveToLocalPos = this.slotsOriginalLocalPositions[item.orderInModalAfterAnim];
                        seq.AppendCallback(() => 
                            {
                                // Making the user's row the last sibling draws it above the rows
                                // it passes; the highlight jumps straight to the target slot.
                                rowView.transform.SetAsLastSibling();
                                if (highlightObject.gameObject!=null)
                                {
                                    highlightObject.transform.localPosition = moveToLocalPos;
                                }
                            });
                        seq.Append(rowView.transform.DOLocalMove(moveToLocalPos, resizeTotalTime));
                        // Insert uses absolute times, so this scale starts together with the move
                        // rather than after it.
                        seq.Insert(preMoveDelay, rowView.transform.DOScale(transformResizeScale, moveAndResize));
                        seq.Insert(preMoveDelay + moveAndResize, rowView.transform.DOScale(Vector3.one, stableResize));//back to default scale during move
                        // Refreshes the row with its after-animation data and replays the
                        // highlight once the move ends. Exceptions are logged so the sequence
                        // still reaches OnComplete.
                        seq.AppendCallback(() => {
                            try{
                                rowView.UpdateWithDataAfterAnim();
                                AnimationHelper.StartAllAnimationsInChildren(highlightObject, "HIGHLIGHT_RANKS_UP");
                            }
                            catch (System.Exception ex){
                                Debug.LogError(ex);
                            }
                        });
                        seq.AppendInterval(moveResizedFinishDelay);
                        // SlotDragAnimationFinished calls UpdateWithDataAfterAnim again for this
                        // row.
                        seq.OnComplete(() => {
                                try{
                                SlotDragAnimationFinished(seq, rowView);
                            }catch( System.Exception ex){
                                Debug.LogError(ex);
                            }
                        });
                    }
                    else
                    {
                        seq.Append(rowView.transform.DOLocalMove(this.slotsOriginalLocalPositions[item.orderInModalAfterAnim], moveTime));
                        seq.OnComplete(() => {
                                try{
                                SlotDragAnimationFinished(seq, rowView);
                            }catch( System.Exception ex){
                                Debug.LogError(ex);
                            }
                        });
                    }
                }
                else
                {
                    //if has no slot to move, we just want the animation to finish and get triggered the animationsfinished event.
                    seq.OnComplete(() => 
                    {
                        SlotDragAnimationFinished(seq, rowView);
                    });

                }
                seq.Play();
                activeAnimations.Add(seq);
            }
        }
        /// <summary>
        /// Without a provider it does nothing. With a rank-up it plays the RANKS_IN animations;
        /// otherwise it raises AtEnterAnimationFinished at once so the flow continues.
        /// </summary>
        public void TriggerInAnimationIfARankUp()
        {
            if (ldb == null)
            {
                return;
            }
            if (HasInAnimationForRankUp())
            {
                AnimationHelper.StartAllAnimationsInChildren(this.gameObject, "RANKS_IN");
            }
            else
            {
                AtEnterAnimationFinished.Invoke();
            }
        }
        public bool HasInAnimationForRankUp()
        {
            // True only when ranks exist for type and the latest rank reports the user in the
            // leaderboard with a rank-up animation.
            return ldb.HasRanksFor(type) && ldb.GetLatestRank(type).UserIsInLeaderboardAndHasRankUpAnimation();
        }

        public bool HasLastWeekData()
        {
            if (ldb == null || !ldb.HasRanksFor(type))
            {
                return false;
            }
            return ldb.GetLatestRank(type).HasLastVersionData();
        }
        
        /// <summary>
        /// Callers should check HasLastWeekData first, because this method and the next read the
        /// latest rank without guards.
        /// </summary>
        public int GetLastWeekRank()
        {
            return ldb.GetLatestRank(type).GetLastVersionRank();
        }
        public int GetLastWeekTournamentsCount()
        {
            return ldb.GetLatestRank(type).GetLastVersionPoints();
        }


        /// <summary>
        /// True as soon as any row in modalRanks3 has different before and after orders.
        /// </summary>
        public bool HasRankUpAnimation()
        {
            if (!ldb.HasRanksFor(type))
            {
                return false;
            }
            foreach (var rank in ldb.GetLatestRank(type).modalRanks3)
            {
                if (rank.orderInModalBeforeAnim != rank.orderInModalAfterAnim)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null before PrearrangeSlotsPosition has found the user row; otherwise returns
        /// the avatar position for the user's starting slot. For example, before order 1 gives
        /// (-121.4, 292.8, 0) with the default list.
        /// </summary>
        public Nullable<Vector3> GetUserAvatarOriginalPosition()
        {
            if (userRow == null)
            {
                return null;
            }
            return slotsAvatarsFinalPositions[userRow.orderInModalBeforeAnim];
        }

        /// <summary>
        /// Afterwards the component receives no leaderboard events and slotsByOrderAfterAnim is
        /// null, so no method that indexes the slots may follow.
        /// </summary>
        public void DetachListeners()
        {
            this.ldb = null;
            EventBus.Instance.RemoveAllListeners(this);
            this.slotsByOrderAfterAnim = null;

        }
        public void SetUserAvatarVisibility(bool visible)
        {
            if (userRowView == null)
            {
                Debug.LogWarning("Cannot find userRowView SetUserAvatarVisibility");
                return;
            }

            // Toggles the child named winner under the user's row view.
            userRowView.transform.FindChild("winner").gameObject.SetActive(visible);
            
        }




        /// <summary>
        /// -set where each avatar will be.
        /// </summary>
        protected virtual void PrearrangeSlotsPosition(){
                    // Rows are first placed at their starting slots and given their data, so that
                    // TriggerSlotDragAnimation can move them.
                    var latestUserSitting = ldb.GetLatestRank(type).modalRanks3;
                    foreach (var rowView in this.slotsByOrderAfterAnim.Values)
                    {
                        rowView.SetVisibility(false);//hide everything, only the needed elements will appear with the next instructions.
                    }
                    var elementsWithDOTween = false;
                    // A fresh avatar pool for each pass keeps the dummies within one pass on
                    // distinct avatars.
                    defaultAvatarIndexesNotUsed.Clear();
                    foreach (var ranksRow in latestUserSitting)
                    {
                        // The view comes from the after order but is placed at the before slot's
                        // position. For example, a user moving from slot 2 to slot 1 uses view 1,
                        // placed at slot 2's position; the drag tween later brings it to slot 1.
                        var rowView = slotsByOrderAfterAnim[ranksRow.orderInModalAfterAnim];
                        var rectTransform = rowView.gameObject.GetComponent<RectTransform>();
                        //set start state for the animations




                        if (ranksRow.isUser)
                        {
                            userRow = ranksRow;
                            userRowView = rowView;
                            // The row shows oldRank before the animation only when the user has a
                            // rank-up animation, some row changes order, and an old rank exists.
                            if (this.HasInAnimationForRankUp() && this.HasRankUpAnimation() && userRow.HasOldRank())
                            {
                                userRow.visibleRankBeforeAnim = userRow.oldRank;
                            }
                        }
                        // Only dummy players take avatars from the pool, which never holds the
                        // user's own index.
                        if (!ranksRow.isUser)
                        {
                            ranksRow.GetDummyPlayer().defaultPictureAvatarIndex = GetUniqueDefaultAvatar();
                        }
                        rowView.AttachModel(ranksRow);
                        rectTransform.localPosition = this.slotsOriginalLocalPositions[ranksRow.orderInModalBeforeAnim];

                        rowView.SetVisibility(true);
                        elementsWithDOTween = elementsWithDOTween || ranksRow.orderInModalBeforeAnim != ranksRow.orderInModalAfterAnim;//the rest will have the default position: user will be animated towards base position, and default "win" objects will get active (like firstplace avatar)
                        Logger.Info("Leaderboard ranks " + ranksRow.points + " points " + (ranksRow.name==null?"null": ranksRow.name));
                        if (rowView.pointsNumber != null)
                        {
                            Logger.Info("Leaderboard ranks in view " + rowView.pointsNumber.text + " activeInHierarchy " + rowView.pointsNumber.gameObject.activeInHierarchy);
                        }
                    }
            elementsWithDOTween = true;
            winOnlyUIElements.SetActive(elementsWithDOTween);
        }
        /// <summary>
        /// Returns the next index from the pool and fills the pool when it is empty. The
        /// UserManager provider handler gives the user a random index in [0, availableNrOfAvatars)
        /// if the user has none, adds every other index, then shuffles. With 4 avatars and user
        /// index 2, the pool is {0,1,3} in random order, so up to three dummies get distinct
        /// avatars. Reading [0] needs the pool to be non-empty at that point.
        /// </summary>
        protected int GetUniqueDefaultAvatar()
        {
            if (defaultAvatarIndexesNotUsed.Count == 0)
            {
                EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, (ev) =>
                {
                    if (ev.instance.userPlayer.defaultPictureAvatarIndex < 0)
                    {
                        ev.instance.userPlayer.defaultPictureAvatarIndex = UnityEngine.Random.Range(0, availableNrOfAvatars);
                    }
                    for (int i = 0; i < availableNrOfAvatars; i++)
                    {
                        if (ev.instance.userPlayer.defaultPictureAvatarIndex != i)
                        {
                            defaultAvatarIndexesNotUsed.Add(i);
                        }
                    }
                    var shuffler = new Shuffler<int>();
                    shuffler.ShuffleList(defaultAvatarIndexesNotUsed, UnityEngine.Random.Range(0, 1000000));
                });
            }
            var indexToUse = defaultAvatarIndexesNotUsed[0];
            defaultAvatarIndexesNotUsed.RemoveAt(0);
            return indexToUse;
        }
        /// <summary>
        /// Called from each sequence's OnComplete. It removes that sequence, and the last one to
        /// finish raises AtSlotAnimationsFinished. Errors are logged, not rethrown, so they do not
        /// escape into DOTween's callback.
        /// </summary>
        protected void SlotDragAnimationFinished(Sequence seq, LeaderboardRankRowViewModel rowView){
            try{
                rowView.UpdateWithDataAfterAnim();
                this.activeAnimations.Remove(seq);
                if (activeAnimations.Count == 0)
                {
					AtSlotAnimationsFinished.Invoke();
                }
            }catch( System.Exception ex){
                Debug.LogError(ex);
            }
        }

        protected void AtRankUpdate(LeaderboardChannel.RankUpdate ev)
        {
            this.AutoUpdate();                
        }
        /// <summary>
        /// Chooses the screen state. Without a provider nothing changes; with no ranks the no-data
        /// panel shows; when the user is not in the leaderboard the no-wins panel shows. Otherwise
        /// rows are arranged before the elements are shown.
        /// </summary>
        protected virtual void AutoUpdate()
        {
            if (ldb == null)
            {
                return;
            }
            if (ldb.HasRanksFor(type)){
                var serverData = ldb.GetLatestRank(type);
                if(serverData.UserIsInLeaderboard()){
                    this.PrearrangeSlotsPosition();
                    this.ShowElements();
                }else{
                    this.ShowErrorNoWins();
                }
            }else{
                this.ShowErrorNoData();                
            }
		}
    }

}

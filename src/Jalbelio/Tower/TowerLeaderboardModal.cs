/*
 * Modal that shows the tower leaderboard ranks, plays any rank-up animation, then allows closing
 * and may close itself. On show it attaches the ranks prefab and initialises its view. After the
 * in-animation, StartRankAnimation reaches CloseWithDelay either directly or once the slot
 * animations finish. Finish detaches the ranks view listeners and finishes the modal view. The
 * timer is activated once ranks exist or a rank update arrives.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Jalbelio;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Modals;
using AlraVex;

namespace Jalbelio.Tower {
    public class TowerLeaderboardModal : MHBehaviour, IModalEventListener {

        Modals.ModalViewModel myModalView;

        private bool autoHide = false;
        private bool canClose = false;

        public LeaderboardTimerView timer;

        Sequence autoCloseSequence;

        protected LeaderboardRanksViewModel ldbView;

        public float rankUpAnimationDelay = 1f;
        public float timeOnScreen = 4f;

        // Use this for initialization
        void Start () {
            base.Start();
        }

        public void EnableAutoHide() {
            autoHide = true;
        }

        #region ModalEvents

        public void AtModalAttach(ModalChannel.AtModalAttach e) {
            myModalView = e.modalViewModel;
        }

        public void AtModalShow(ModalChannel.AtModalShow e) {
            // ldbView is set only in this callback, and StartRankAnimation and Finish depend on it
            // being set by the time they run.
            EventBus.Instance.Publish(new SlotChannel.AttachPrefab("TowerLeaderboardRanks", "Ranks", "leaderboard_ranks_win", delegate(GameObject go) {
                ldbView = go.GetComponent<LeaderboardRanksViewModel>();
                ldbView.Init();

                if(ldbView.ldb.HasRanksFor(ldbView.type)) {
                    ActivateTimer();
                }
            }, gameObject, false));


            EventBus.Instance.AddListener<LeaderboardChannel.RankUpdate>(this, delegate(LeaderboardChannel.RankUpdate ev) {
                ActivateTimer();
            });
        }

        public void AtModalClickOverlay(ModalChannel.AtModalClickOverlay e) {
        }

        public void AtModalClickClose(ModalChannel.AtModalTouchClose e) {
            // Clicks are ignored until CloseWithDelay sets canClose. A running auto-close sequence
            // is killed so it cannot call Finish a second time.
            if(canClose) {
                if(autoCloseSequence != null && autoCloseSequence.IsPlaying()) {
                    autoCloseSequence.Kill();
                }
                Finish();
            }
        }

        public void AtModalHide(ModalChannel.AtModalHide e) {
        }

        public void AtModalDetach(ModalChannel.AtModalDetach e) {
            EventBus.Instance.RemoveAllListeners(this);
        }
        #endregion

        public void AtModalEnter (ModalChannel.AtModalEnter e) {
        }

        public void AtModalExit (ModalChannel.AtModalExit e) {
        }

        public void AtModalInAnimationFinished(ModalChannel.AtModalInAnimationFinished e) {
            StartRankAnimation();
        }

        public void AtModalOutAnimationFinished(ModalChannel.AtModalOutAnimationFinished e) {
        }


        private void StartRankAnimation() {



            // The drag starts rankUpAnimationDelay seconds after the in-animation. The finished
            // listener is added before the drag is triggered because TriggerSlotDragAnimation can
            // invoke AtSlotAnimationsFinished synchronously when there are no ranks.
            if(ldbView.HasRankUpAnimation()) {

                Sequence sequence = DOTween.Sequence();

                sequence.AppendInterval(rankUpAnimationDelay);
                sequence.AppendCallback(()=> {
                    ldbView.AtSlotAnimationsFinished.AddListener(()=> {
                        CloseWithDelay();
                    });
                    ldbView.TriggerSlotDragAnimation();
                });
                sequence.Play();
            }
            else {
                CloseWithDelay();
            }

        }

        /// <summary>
        /// The close button is shown at once. With auto-hide enabled, Finish runs timeOnScreen
        /// seconds later, 4 by default.
        /// </summary>
        private void CloseWithDelay() {
            canClose = true;
            myModalView.ShowCloseButton();


            if(autoHide) {
                autoCloseSequence = DOTween.Sequence();
                autoCloseSequence.AppendInterval(timeOnScreen);
                autoCloseSequence.AppendCallback(()=> {
                    Finish();
                });
                autoCloseSequence.Play();
            }
        }


        public void Finish() {
            // myModalView comes from AtModalAttach, so Finish requires the modal to have been
            // attached.
            ldbView.DetachListeners();
            myModalView.Finish();
            if(autoCloseSequence != null && autoCloseSequence.IsPlaying()) {
                autoCloseSequence.Kill();
            }
        }

        private void ActivateTimer() {

            // Only activates a timer that is inactive; repeated rank updates change nothing.
            if(timer != null && !timer.gameObject.activeSelf) {
                timer.gameObject.SetActive(true);
            }

        }
    }
}

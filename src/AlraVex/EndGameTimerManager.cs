/*
 * Counts down an end-game timer shown as minutes and seconds, driven by one DOTween sequence. The
 * sequence waits half a second, runs a 20-second stretch, then publishes Elapsed20SecondsTimer
 * unless a narrow-loss start suppressed it. It then counts off the remaining seconds and publishes
 * ElapsedEndGameTimer on endManagerBus, which must be assigned before those callbacks run. Pause,
 * resume and game-stop events from the global EventBus pause, resume or tear down the sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Jalbelio.Events;
using Jalbelio.Base;

namespace AlraVex
{
    public class EndGameTimerManager : MHBehaviour
    {
        private const int END_GAME_TIMER_DURATION = 180;
        private const int END_GAME_SOON_DURATION = 20;

        [SerializeField]
        private Text endGameTimerText;
        [SerializeField]
        private Text timeUnitText;

        private int totalTime;
        private int remainingSeconds;
        private Sequence internalTween;
        /// <summary>
        /// Once a narrow-loss start clears this, nothing here sets it back to true.
        /// </summary>
        private bool sendEndGameFaterEvent = true;

        public IEventBus endManagerBus;

        private void Start()
        {
            EventBus.Instance.AddListener<GameChannel.PauseGame>(this, AtPauseGame);
            EventBus.Instance.AddListener<GameChannel.ResumeGame>(this, AtResumeGame);
            EventBus.Instance.AddListener<GameChannel.BeforeStopGame>(this, AtBeforeStopGame);
        }

        public void AddMinutesToCounter(int minutes, bool isFromNarrowLoss = false)
        {
            // The new total is what remains plus the added minutes, so extending 30 s left by
            // 2 minutes gives 150 s; the cap below keeps it at most 180.
            totalTime = remainingSeconds + (minutes * 60);

            if (totalTime > END_GAME_TIMER_DURATION)
            {
                totalTime = END_GAME_TIMER_DURATION;
            }
            remainingSeconds = totalTime;

			if(isFromNarrowLoss){
				sendEndGameFaterEvent = false;
			}

            StartTimer(isFromNarrowLoss);
        }

        /// <summary>
        /// A non-narrow-loss start with nothing remaining restarts at the full 180 seconds;
        /// otherwise totalTime and remainingSeconds from earlier calls are used.
        /// </summary>
        public void StartTimer(bool isFromNarrowLoss = false)
        {
            this.gameObject.SetActive(true);

			if (!isFromNarrowLoss && remainingSeconds == 0) {
				SetSecondsToCount (END_GAME_TIMER_DURATION);
			}

			if(isFromNarrowLoss){
				sendEndGameFaterEvent = false;
			}
				
            UpdateEndGameTimerText();

            // Killing the old sequence keeps two tweens from writing remainingSeconds at once.
            if (this.internalTween != null)
            {
                this.internalTween.Kill();
            }

            this.internalTween = DOTween.Sequence();
            this.internalTween.AppendInterval(0.5f);

            // Counts down by 20 over 20 seconds, for example 180 to 160, so the early event fires
            // 20 seconds into the count. The next tween covers the remaining totalTime - 20
            // seconds down to 0.
            this.internalTween.Append(DOTween.To(() => remainingSeconds, x => remainingSeconds = x, totalTime - END_GAME_SOON_DURATION, END_GAME_SOON_DURATION)
                .SetEase(Ease.Linear)
                .OnUpdate(UpdateEndGameTimerText));

            this.internalTween.AppendCallback(EndGameFaster);

            this.internalTween.Append(DOTween.To(() => remainingSeconds, x => remainingSeconds = x, 0, totalTime - END_GAME_SOON_DURATION)
                .SetEase(Ease.Linear)
                .OnUpdate(UpdateEndGameTimerText));

            this.internalTween.AppendCallback(AtEndGameTimerElapsed);

            // Independent update ignores Time.timeScale, so the countdown keeps real time when the
            // time scale is slowed or zero.
            this.internalTween.SetUpdate(UpdateType.Normal, true);
            this.internalTween.Play();
        }

        void AtEndGameTimerElapsed()
        {
            // Unity's null check is true here for a destroyed component; the event is still
            // published in that case.
            if(this != null)
            {
                totalTime = 0;
                this.gameObject.SetActive(false);
            }
         
            endManagerBus.Publish(new BoardChannel.ElapsedEndGameTimer());
        }

        void EndGameFaster()
        {
			if (sendEndGameFaterEvent) {
				endManagerBus.Publish (new BoardChannel.Elapsed20SecondsTimer ());
			}
        }

        void SetSecondsToCount(int seconds)
        {
            totalTime = seconds;
            remainingSeconds = totalTime;
        }


        /// <summary>
        /// Example: 95 seconds shows 1:35 with the minutes label; 59 shows 0:59 with the seconds
        /// label.
        /// </summary>
        void UpdateEndGameTimerText()
        {
            int minutes = remainingSeconds / 60;
            int seconds = remainingSeconds % 60;
			endGameTimerText.text = minutes + ":" + seconds.ToString("00");
            if(minutes > 0){
                timeUnitText.text = Language.Get("END_GAME_TIMER_MINUTES");    
            }else{
                timeUnitText.text  = Language.Get("END_GAME_TIMER_SECONDS");
            }
        }

        void FinishTimer()
        {
            if (this != null)
            {
                totalTime = 0;
                remainingSeconds = 0;
                this.gameObject.SetActive(false);
                this.internalTween.Kill();
            }
            // Listeners are removed even when the component is already destroyed.
            EventBus.Instance.RemoveAllListeners(this);
        }

        void AtBeforeStopGame(GameChannel.BeforeStopGame e)
        {
            // Errors during teardown are logged rather than passed back to the publisher of
            // BeforeStopGame.
            try
            {
                FinishTimer();
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        void AtPauseGame(GameChannel.PauseGame e)
        {
            this.internalTween.Pause();
        }

        void AtResumeGame(GameChannel.ResumeGame e)
        {
            this.internalTween.Play();
        }
    }


}

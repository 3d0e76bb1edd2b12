/*
 * Shows as text the time left until the chosen leaderboard resets, counting down from the seconds
 * the latest rank reports once a LeaderboardBase provider answers.
 */
using UnityEngine;
using  Jalbelio.Timers;
using UnityEngine.Events;
using Jalbelio.Leaderboard;
using Jalbelio.Events;
using UnityEngine.UI;
using Jalbelio.Base;

[DisallowMultipleComponent]
public class LeaderboardTimerView : MHBehaviour
{
    SmarterCountdown countdown;
    Text text;
    LeaderboardBase ldb;
    public LeaderboardTypes.Types leaderboardType;
    void Start ()
    {
        base.Start();
        // The child DaysHoursMinsSecs must carry a Text component.
        this.text = this.transform.FindChild("DaysHoursMinsSecs").gameObject.GetComponent<Text>();
        EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<LeaderboardBase>>(this, AtLeaderboardManager);
    }


    void AtLeaderboardManager(StickyChannel.ProviderRequestAsync<LeaderboardBase> ev)
    {
        this.ldb = ev.instance;
        InitCountdown();
    }
   
    void InitCountdown()
    {
        // With no ranks, or three or fewer seconds left until reset, the view hides itself instead
        // of counting.
        if (!ldb.HasRanksFor(leaderboardType))
        {
            gameObject.SetActive(false);
            return;
        }
        countdown = new SmarterCountdown("LeaderboardTimerView");
        
        this.countdown.countToSeconds = ldb.GetLatestRank(leaderboardType).GetSecondsUntilReset();
        this.countdown.periodsDisplayCount = 2;
        if (countdown.countToSeconds <= 3)
        {
            Debug.LogError("LeaderboardTimerView received 0 GetSecondsUntilReset");
            gameObject.SetActive(false);
            return;
        }
        
        countdown.StatusChanged.AddListener((newStatus) => { });//not used anywhere, just prehandled
        // Each step rewrites the text with the countdown's current value.
        countdown.StepChanged.AddListener((instance) => //for timer to exist and have a periodicity of update from events 
        {
            
            this.text.text = instance.GetCurrentStepAsText(true);

        });
        countdown.StartCount();
    }
   /// <summary>
   /// Drops references and event subscriptions when destroyed.
   /// </summary>
   void OnDestroy()
    {
        this.ldb = null;
        countdown = null;
        EventBus.Instance.RemoveAllListeners(this);
    }
}

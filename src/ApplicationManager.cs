/*
 * Tracks, through event-bus listeners, whether a tournament round is in progress, whether a
 * cooldown is showing and whether the player won the tournament, and acts on Unity's pause and
 * resume callbacks. Pausing mid-round starts a tournament cooldown, and resuming mid-round
 * backdates it. A background stay longer than maxTimeToWaitInBg during a round also stops the game
 * and resets the navigation stack one frame later. Listeners are attached once, by whichever of
 * Start or OnApplicationPause runs first.
 */
using System.Collections;
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Navigation;
using Jalbelio.UI;
using DRADAFEN;
using AlraVex;
using UnityEngine;
using UnityEngine.Events;
using EventBus = Jalbelio.Events.EventBus;

public class ApplicationManager : MHBehaviour
{
    public ApplicationManager()
    {
    }

    /// <summary>
    ///     Contains a method that is used as a workaround to fix false warnings from Unity's Visual Studio
    /// </summary>
    void WarningsClear()
    {
        if (testTimeToWaitInBg == 15)
        {
        }
    }


    /// <summary>
    /// Timestamp taken at the last pause; on resume it is subtracted from the current timestamp to
    /// get the time spent in background.
    /// </summary>
    private int timeAppWentToBg;

    /// <summary>
    /// Limit compared against the difference of two GetUnixTimestamp values, and also the amount
    /// ResetCooldown moves the cooldown start back by.
    /// </summary>
    private int maxTimeToWaitInBg = 900;
    private int testTimeToWaitInBg = 15;

    private TournamentManager tournamentManager;
    /// <summary>
    /// Set on pause so that a resume with no preceding pause is ignored.
    /// </summary>
    private bool pauseWasSet = false;
    private bool cooldownScreenOn;
    private bool userWonTournament = false;

    private bool attached = false;

    private bool gameOn;

    // Use this for initialization
    void Start ()
    {
        AttachListeners();
    }

    private void AttachListeners()
    {
        // OnApplicationPause may run before Start, so both call here, and this flag keeps the
        // listeners from being added twice.
        if (attached)
        {
            return;
        }
                
        base.Start();

        Jalbelio.Events.EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(
            this, (e) =>
            {
                // A provider of another BaseTournamentManager type yields null here, which later
                // makes ResetCooldown return without doing anything.
                tournamentManager = e.instance as TournamentManager;

                if (tournamentManager != null)
                {
                    cooldownScreenOn = tournamentManager.GetCooldownSecondsRemained() > 0;
                    
                    Log("At start cooldown is " + tournamentManager.GetCooldownSecondsRemained());
                }
            });
        
        attached = true;
        
        MHSessionID.Get();

        EventBus.Instance.AddListener<TournamentChannel.CooldownStarted>(this, ev =>
        {
            cooldownScreenOn = true;
            EventBus.Instance.Publish(new NotificationsChannel.ScheduleNotification(NotificationType.CooldownCleared));
        });
        
        EventBus.Instance.AddListener<TournamentChannel.CooldownFinished>(this, ev =>
        {

            cooldownScreenOn = false;
            EventBus.Instance.Publish(new NotificationsChannel.CancelNotification(NotificationType.CooldownCleared));
        });
        
        EventBus.Instance.AddListener<NavigationChannelTournament.TournamentRoundStart>(this, ev =>
        {
            gameOn = true;
            userWonTournament = false;
        });
        
        EventBus.Instance.AddListener<NavigationChannelTournament.TournamentRoundEnd>(this, ev =>
        {
            if (ev.tournament != null)
            {

                // Only a win in a tournament whose finale has been played counts, and it stops
                // pausing from starting a cooldown until the next round starts.
                if (ev.gameResult.GetResult() == ResultType.Won || ev.gameResult.GetResult() == ResultType.Won4K)
                {
                    if(ev.tournament.IsFinishedWithFinalePlayed())
                    {
                        userWonTournament = true;
                    }
                }
            }
            
            gameOn = false;
        });
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        AttachListeners();

        if (pauseStatus)
        {
            pauseWasSet = true;
            EventBus.Instance.Publish(new ApplicationChannel.ApplicationPausedInGame());

            timeAppWentToBg = DateTimeUtil.GetUnixTimestamp();

            Log("OnApplication Manager Pause ");
            // Leaving during an active round, with no cooldown running and no tournament win,
            // starts the cooldown at the current time.
            if (!cooldownScreenOn && !userWonTournament && gameOn)
            {
                Log("OnApplication Manager Pause setting cooldown ");
                EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp()));
            }
        }
        else
        {
            if (!pauseWasSet)
            {
                return;
            }
            
            Log("OnApplication Manager Resume ");

            pauseWasSet = false;

            EventBus.Instance.Publish(new ApplicationChannel.ApplicationResumedInGame());

            // Same conditions as on pause: the cooldown started when leaving is moved back instead
            // of kept.
            if (!cooldownScreenOn && !userWonTournament && gameOn)
            {
                ResetCooldown();
            }
            
            // Example: paused at 1000 and resumed at 1950 during a round gives 950 > 900, so the
            // game is stopped and navigation restarted.
            if (DateTimeUtil.GetUnixTimestamp() - timeAppWentToBg > maxTimeToWaitInBg && gameOn)
            {

                EventBus.Instance.Publish(new GameChannel.BeforeStopGame());
                EventBus.Instance.Publish(new GameChannel.StopGame());
                
                Log("it was in background for more than 15 minutes");

                ResetCooldown();

                RestartNavigationStack();
            }
        }
    }

    private void RestartNavigationStack()
    {
        gameOn = false;
        userWonTournament = false;

        ResetStackWithDelay();
    }

    private void ResetCooldown()
    {
        if (tournamentManager == null)
        {
            return;
        }
        // Setting the start maxTimeToWaitInBg before now makes the cooldown count as begun that
        // long ago, and the pending CooldownCleared notification is then cancelled.
        EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp() - maxTimeToWaitInBg));
                
        EventBus.Instance.Publish(new NotificationsChannel.CancelNotification(NotificationType.CooldownCleared));
                
        Log("app manager : reset cooldown " + tournamentManager.GetCooldownSecondsRemained());
    }

    private void ResetStackWithDelay()
    {
        StartCoroutine(ResetStackWithDelayCoroutine());
    }

    IEnumerator ResetStackWithDelayCoroutine()
    {
        // Yielding a non-null value waits one frame before the navigation reset is requested.
        yield return true;
       
        Jalbelio.Events.EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<NodeTransitionsViewModel>>(this, 
            (e) => { 
                // The reset waits for the current node transition to finish, then clears the
                // transitions and publishes ResetStack.
                e.instance.AddCallbackToCurrentTransition (
                    () => {
                        e.instance.ForceClear();

                        EventBus.Instance.Publish (new NavigationChannel.ResetStack());
                    } 
                );
            } 
        );
    }

}

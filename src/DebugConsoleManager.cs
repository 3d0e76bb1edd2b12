/*
 * Registers debug console actions on the event bus, but only when the build allows it. Start first
 * sets the Android JNI helper debug flag and runs the base start. It then deactivates the object
 * and stops, unless this is a debug build or release use is enabled. Otherwise it publishes one
 * AddDebugFunction event per action. Each event pairs a slash-separated menu name with a callback
 * that runs only when the action is invoked, not during Start.
 */
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.MHSupport;
using AlraVex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebugConsoleManager : MHBehaviour {

  public Transform debugConsolePrefab;
  public bool EnableConsoleInEditor = true;
  public bool EnableConsoleInRelease;
  public bool AndroidJNIHelperDebug;

  private UserManager user;
  private TournamentManager tournament;
  private Jalbelio.SplitTests.SplitTestsManager split;
  private Jalbelio.Leaderboard.LeaderboardBase leaderboard;
  void Start() {

    // The flag is applied before the console check, so it is set even when the object is
    // deactivated below.
    AndroidJNIHelper.debug = AndroidJNIHelperDebug;

    base.Start();

    bool showDebugConsole = true;

    // The flag starts true and is narrowed with AND, so it stays true only in a debug build or
    // when EnableConsoleInRelease is set; for example, a release build with that flag off hides
    // the console.
    showDebugConsole &= Debug.isDebugBuild || EnableConsoleInRelease;

      if (showDebugConsole )
    {
    }
    else
    {
      // Deactivating and returning here means none of the debug actions below are registered.
      gameObject.SetActive( false );
      return;
    }
      
    eventBus.Publish<Jalbelio.Events.DebugChannel.AddDebugFunction>(
    new Jalbelio.Events.DebugChannel.AddDebugFunction()
    {
      name = "Various/Reset RateUs flag",
      function = () =>
      {
        RateHelper.SetRateModalShown( false );
      }
    }
    );

    eventBus.Publish<Jalbelio.Events.DebugChannel.AddDebugFunction>(
    new Jalbelio.Events.DebugChannel.AddDebugFunction()
    {
      name = "Various/Open RateUs",
      function = () =>
      {
        eventBus.Publish<Jalbelio.Navigation.NavigationChannel.Open>( new Jalbelio.Navigation.NavigationChannel.Open( new MHNavigationChannel.RateUsScreen(Jalbelio.Navigation.Manager.ScreenType.Popup), true) );
      }
    }
    );

    eventBus.Publish<Jalbelio.Events.DebugChannel.AddDebugFunction>(
    new Jalbelio.Events.DebugChannel.AddDebugFunction()
    {
      name = "Various/Show Sound Button",
      function = () =>
       {
         eventBus.Publish<Jalbelio.Events.DebugChannel.ShowVolumeButton>(new Jalbelio.Events.DebugChannel.ShowVolumeButton());
      }
    }
    );
    eventBus.Publish<Jalbelio.Events.DebugChannel.AddDebugFunction>(
new Jalbelio.Events.DebugChannel.AddDebugFunction()
{
  name = "Various/Send Debug Notification",
  function = () =>
  {
    EventBus.Instance.Publish<NotificationsChannel.ScheduleNotification>(new NotificationsChannel.ScheduleNotification(DRADAFEN.NotificationType.Debug));
  }
}
);

    eventBus.Publish<Jalbelio.Events.DebugChannel.AddDebugFunction>(
    new Jalbelio.Events.DebugChannel.AddDebugFunction()
    {
      name = "Various/orientation force",
      function = () =>
      {
        Screen.orientation = ScreenOrientation.Portrait;
      }
    }
    );

eventBus.Publish<Jalbelio.Events.DebugChannel.AddDebugFunction>(
    new Jalbelio.Events.DebugChannel.AddDebugFunction()
    {
      name = "Various/Reset tournament cooldown",
      function = () =>
      {
        // Adds a listener rather than acting now, so the reset runs when a tournament provider is
        // delivered (at once if one was), then the listener is removed.
        EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<BaseTournamentManager>>( this,  ( ev ) =>
        {
          ( (TournamentManager)ev.instance ).ResetCooldown();
          EventBus.Instance.RemoveAllListeners( this );
        } );
      }
    }
    );
  }
}

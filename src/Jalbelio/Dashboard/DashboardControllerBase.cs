/*
 * Update polls the keyboard and touches once per frame and publishes what it finds on a bus owned
 * by this controller, not on EventBus.Instance, so listeners must subscribe through DashboardBus.
 * Arrows, Return and Backspace are read directly. The serialized buttons list goes through
 * NamedButton, which keeps heldSince from frame to frame to time long clicks.
 */
using System;
using System.Collections.Generic;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.MHInput;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalbelio.Dashboard
{
  /// <summary>
  /// Turns the player's keys and swipes into input events on DashboardBus: the arrows move, Return
  /// submits, Backspace cancels (Escape is the back button's), each named key sends its button (a
  /// long click once held for longClickSeconds) and a swipe sends its direction.
  /// </summary>
  public class DashboardControllerBase : MHBehaviour
  {
    /// <summary>
    /// Serializable so the list can be edited in the inspector; actionName is what each Button
    /// event carries, key is the key polled for it.
    /// </summary>
    [Serializable]
    public class NamedKey
    {
      public string actionName;
      public KeyCode key;
    }

    /// <summary>
    /// If two entries share a key, both get press and release. Only the earlier one gets the long
    /// click, because it removes the shared heldSince entry first.
    /// </summary>
    public List<NamedKey> buttons = new List<NamedKey> {
      new NamedKey { actionName = "ToggleDebug", key = KeyCode.F1 },
      new NamedKey { actionName = "PlayPause", key = KeyCode.Space }
    };
    /// <summary>
    /// Compared against unscaled time, so a timeScale of 0 does not hold back long clicks. At 0
    /// seconds the long click goes out in the same frame as the press.
    /// </summary>
    public float longClickSeconds = 1f;

    private readonly IEventBus dashboardBus = new EventBus();
    private readonly SwipeManager swipeManager = new SwipeManager();
    /// <summary>
    /// Holds a key's press time only from its press until its long click or its release.
    /// </summary>
    private readonly Dictionary<KeyCode, float> heldSince = new Dictionary<KeyCode, float>();

    public IEventBus DashboardBus
    {
      get { return dashboardBus; }
    }

    private void Update ()
    {
      Move( KeyCode.LeftArrow, MoveDirection.Left );
      Move( KeyCode.RightArrow, MoveDirection.Right );
      Move( KeyCode.UpArrow, MoveDirection.Up );
      Move( KeyCode.DownArrow, MoveDirection.Down );
      if ( Input.GetKeyDown( KeyCode.Return ) )
      {
        dashboardBus.Publish( new MainPlayerInputChannel.Submit( ButtonState.OnPress ) );
      }
      if ( Input.GetKeyUp( KeyCode.Return ) )
      {
        dashboardBus.Publish( new MainPlayerInputChannel.Submit( ButtonState.OnRelease ) );
      }
      if ( Input.GetKeyDown( KeyCode.Backspace ) )
      {
        dashboardBus.Publish( new MainPlayerInputChannel.Cancel() );
      }
      foreach ( NamedKey button in buttons )
      {
        NamedButton( button );
      }
      foreach ( Touch touch in Input.touches )
      {
        MoveDirection swipe = swipeManager.Track( touch );
        if ( swipe != MoveDirection.None )
        {
          dashboardBus.Publish( new MainPlayerInputChannel.Swipe( swipe ) );
        }
      }
    }

    private void Move ( KeyCode key, MoveDirection direction )
    {
      if ( Input.GetKeyDown( key ) )
      {
        dashboardBus.Publish( new MainPlayerInputChannel.Move( direction ) );
      }
    }

    private void NamedButton ( NamedKey button )
    {
      if ( Input.GetKeyDown( button.key ) )
      {
        // Overwritten on each press, so pressing a key again restarts its long-click timing.
        heldSince[button.key] = Time.unscaledTime;
        dashboardBus.Publish( new MainPlayerInputChannel.Button( button.actionName, ButtonState.OnPress ) );
      }
      // The long click goes out once per hold.
      if ( Input.GetKey( button.key ) && heldSince.ContainsKey( button.key ) && Time.unscaledTime - heldSince[button.key] >= longClickSeconds )
      {
        // Dropping the entry before publishing keeps later frames of the same hold from sending
        // OnLongClick again.
        heldSince.Remove( button.key );
        dashboardBus.Publish( new MainPlayerInputChannel.Button( button.actionName, ButtonState.OnLongClick ) );
      }
      if ( Input.GetKeyUp( button.key ) )
      {
        // A release after a long click still sends OnRelease; removing a key that is already gone
        // does nothing.
        heldSince.Remove( button.key );
        dashboardBus.Publish( new MainPlayerInputChannel.Button( button.actionName, ButtonState.OnRelease ) );
      }
    }
  }
}

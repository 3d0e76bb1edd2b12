/*
 * Listens on the main dashboard's input bus for the debug toggle gestures. Releasing the
 * ToggleDebug action or long-clicking PlayPause both call ToggleDebug, which logs the request.
 * Subscription waits one frame after Start, and on destroy every listener this object owns on that
 * bus is removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalbelio.Events;
using Jalbelio.Dashboard;
using Jalbelio.MHInput;
using Jalbelio.Base;

/// <summary>
/// Debug menu keyboard input
/// </summary>
public class DebugMenuKeyInput : MHBehaviour
{
    const string dashboardId = "mainDashboard";       // dashboard where input resides
    private IEventBus inputBus;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        base.Start();
        StartCoroutine(AfterOneFrame());
    }

    IEnumerator AfterOneFrame()
    {
        // Yielding a plain value resumes on the next frame, after other objects' Start calls have
        // run.
        yield return true; // do this on the next frame

        if (EventSystemDashboard.instancesByTag != null)
        {
            inputBus = EventSystemDashboard.instancesByTag[dashboardId].GetInputBus();
        }
        // If the dashboard map was null, nothing is subscribed and input is ignored.
        if (inputBus != null)
        {
            inputBus.AddListener<MainPlayerInputChannel.Button>(this, AtButton);
            inputBus.AddListener<MainPlayerInputChannel.Cancel>(this, AtCancel);
        }
    }

    protected void AtButton(MainPlayerInputChannel.Button e)
    {
        if (e.actionName == "ToggleDebug" && e.buttonState == ButtonState.OnRelease)
        {
            ToggleDebug();
        }
        if (e.actionName == "PlayPause" && e.buttonState == ButtonState.OnLongClick)
        {
            ToggleDebug();
        }
    }

    protected void AtCancel(MainPlayerInputChannel.Cancel e)
    {

    }
	
    private void ToggleDebug()
    {
        this.Log("DebugMenuKeyInput", "Toggle debug");
    }

    private void OnDestroy()
    {
        if (inputBus != null)
        {
            inputBus.RemoveAllListeners(this);
        }
    }
}

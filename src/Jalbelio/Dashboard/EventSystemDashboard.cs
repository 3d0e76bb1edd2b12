using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.MHInput;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalbelio.Dashboard
{
  /// <summary>
  /// Routes dashboard input (move, swipe, submit, cancel, named buttons) to the selected button,
  /// keeping one selection at a time within the current modal's container.
  /// </summary>
  public class EventSystemDashboard : MHBehaviour
  {
    /// <summary>
    /// Base event data for deselect events.
    /// Shouldn't really be necessary but it's easy to pass an event for free.
    /// </summary>
    protected BaseEventData dummybaseEvent;
    protected IEventBus playerInputBus;

    //Links meant to force a navigation context outside the predefined ones
    public Modals.ModalInsertable currentSelectedContainer;

    /// <summary>
    /// Keyed by eventSystemID; a later instance with the same ID replaces the earlier entry.
    /// </summary>
    public static Dictionary<string, EventSystemDashboard> instancesByTag = new Dictionary<string, EventSystemDashboard>(2);

    /// Tracks the currently highlighted element. As well as a flag for if it's highlighted or pressed down.
    private GameObject m_CurrentSelected;
    /// <summary>
    /// Set only while SetSelectedGameObject runs, so a select handler that selects again is refused
    /// rather than nesting.
    /// </summary>
    private bool m_SelectionGuard;

    /// <summary>
    /// Seconds the simulated press stays visible between pointer enter and pointer exit.
    /// </summary>
    public float pressedDuration = 0.1f;

    public string eventSystemID = "mainDashboard";

    #region Event Handling

    private void Start ()
    {
      dummybaseEvent = new BaseEventData( EventSystem.current );

      // Listens on the global bus; the player input listeners below use the bus of the
      // DashboardControllerBase on this same object, which must be present.
      EventBus.Instance.AddListener<SlotChannel.CurrentModalChanged>( this, AtCurrentModalChanged );

      //Get the bus
      playerInputBus = GetComponent<DashboardControllerBase>().DashboardBus;

      //Listen to move events.
      playerInputBus.AddListener<MainPlayerInputChannel.Move>( this, AtMove );

      //Listen to Swipe events.
      playerInputBus.AddListener<MainPlayerInputChannel.Swipe>( this, AtSwipe );

      //Listen to Submit/Use events.
      playerInputBus.AddListener<MainPlayerInputChannel.Submit>( this, AtUse );

      //Listen to Cancel events.
      playerInputBus.AddListener<MainPlayerInputChannel.Cancel>( this, AtCancel );

      //Listen to Button events.
      playerInputBus.AddListener<MainPlayerInputChannel.Button>( this, AtButton );

      // Registered last, so the instance is listed only after every listener is in place.
      instancesByTag[eventSystemID] = this;
    }

    public void AtCancel ( MainPlayerInputChannel.Cancel ev )
    {

      // With no container there is no modal to close, so cancel is ignored.
      if ( currentSelectedContainer == null )
      {
        return;
      }
      currentSelectedContainer.modalView.GetModel().myBus.Publish<ModalChannel.AtModalTouchClose>( new ModalChannel.AtModalTouchClose( false ) );
    }


    public void AtUse ( MainPlayerInputChannel.Submit ev )
    {
      // Only the release fires a submit, so one press gives one click.
      if ( ev.buttonState == ButtonState.OnRelease )
      {

        if ( currentSelectedGameObject == null )
        {
          Logger.Warn( "EventSystemDashboard submit but no currentSelectedGameObject" );
          return;
        }
        // Run as a coroutine because the exit event must wait pressedDuration after the click.
        StartCoroutine( SimulateTouch( currentSelectedGameObject ) );

      }

    }

    /// <summary>
    /// Fakes a pointer enter, click and exit on the target so that handlers written for touch also
    /// respond to a controller.
    /// </summary>
    public IEnumerator SimulateTouch ( GameObject currentSelectedGameObject )
    {
      Log( "Dashboard", "Simulate Submit on " + currentSelectedGameObject.name );
      //Here is a little hack in which we simulate a pointer event because some
      //critical game handling of that event is dependent on such date.
      var dummyPointer = new PointerEventData( EventSystem.current );

      //Execute the enter to visualize the behavior if needed.
      ExecuteEvents.Execute<IPointerEnterHandler>( currentSelectedGameObject, dummyPointer, ExecuteEvents.pointerEnterHandler );

      // Send click event, some buttons are handling clicks.
      ExecuteEvents.Execute<IPointerClickHandler>( currentSelectedGameObject, dummyPointer, ExecuteEvents.pointerClickHandler );

      //wait for a few frames to be visually nice to the eye.
      yield return new WaitForSeconds( pressedDuration );

      //Execute the exit to release the visuals as well.
      ExecuteEvents.Execute<IPointerExitHandler>( currentSelectedGameObject, dummyPointer, ExecuteEvents.pointerExitHandler );
    }


    protected void AtMove ( MainPlayerInputChannel.Move ev )
    {
      // With nothing selected, a move picks a default button instead of moving.
      if ( currentSelectedGameObject == null )
      {
        Log( "EventSystemDashboard", "AtMove but no currentSelectedGameObject" );
        SelectRandomSelectable();
        return;
      }
      Log( "EventSystemDashboard", "atMove" );

      // Every selectable reached here must carry a ButtonDashboard; the move fails otherwise.
      ButtonDashboard nextButton = currentSelectedGameObject.GetComponent<ButtonDashboard>().GetNextInDirection( ev.direction );

      if ( nextButton == null )
      {
        Log( "EventSystemDashboard", "moveHandler could not find anything" );
        return;
      }

      // Only the first label identifies the container; a move into another container is refused so
      // focus cannot leave the current modal.
      string currentContainerTag = currentSelectedContainer.labels[0];
      string newSelectedContainerTag = nextButton.containerTag;

      if ( newSelectedContainerTag == currentContainerTag )
      {
        SetSelectedGameObject( nextButton.gameObject );
      }
      else
      {
        Debug.LogError( "Dashboard error - try to select a button from a not-current modal." + newSelectedContainerTag + " vs " + currentContainerTag );
      }
    }

    /// <summary>
    /// A swipe moves the selection first, so the swipe handler runs on the newly selected object.
    /// </summary>
    protected void AtSwipe ( MainPlayerInputChannel.Swipe e )
    {
      Log( "Dashboard", "Sending swipe as move " + e.direction );
      //First send it as move
      AtMove( new MainPlayerInputChannel.Move( e.direction ) );

      //Send extra Swipe event to clients that want to listen to it.
      var data = new SwipeEventData( EventSystem.current, e.direction );
      ExecuteEvents.Execute( currentSelectedGameObject, data, MHExecuteEvents.swipeHandler );
    }


    protected void AtButton ( MainPlayerInputChannel.Button e )
    {
      var data = new ButtonEventData( EventSystem.current, e.buttonState, e.actionName );
      ExecuteEvents.Execute( currentSelectedGameObject, data, MHExecuteEvents.buttonHandler );
    }

    #endregion

    /// <summary>
    /// The old selection is dropped without picking a replacement, since the replacement must come
    /// from the new modal.
    /// </summary>
    protected void AtCurrentModalChanged ( SlotChannel.CurrentModalChanged ev )
    {
      // Runs before the null check, so closing every modal still clears the selection.
      DeselectCurrentObject( false );
      if ( ev.modalVM == null )
      {
        Log( "Dashboard", "AtCurrentModalChanged null" );
        return;
      }


      Log( "Dashboard", "AtCurrentModalChanged " + ev.modalVM.myContentGO.name );

      //Assuming first transform is container direct with content child.
      currentSelectedContainer = ev.modalVM.myContentGO.transform.GetChild( 0 ).gameObject.GetComponent<Modals.ModalInsertable>();

      SelectRandomSelectable();
    }


    public void DeselectCurrentObject ( bool autoSelectNext = true )
    {
      if ( m_CurrentSelected != null )
      {
        Log( "Dashboard", "DeselectCurrentObject" );
        ExecuteEvents.Execute( m_CurrentSelected, dummybaseEvent, ExecuteEvents.deselectHandler );
        // The deselect handler may have destroyed the object, so it is checked again before
        // renaming.
        if ( enabledLogging && m_CurrentSelected != null )
        {
          m_CurrentSelected.name = m_CurrentSelected.name.Replace( "_SELECTED", string.Empty );
        }
      }
      m_CurrentSelected = null;
      if ( autoSelectNext )
        SelectRandomSelectable();
    }

    /// <summary>
    /// Picks the first interactable, active, live button registered under the current container's
    /// first label, which is registration order rather than random.
    /// </summary>
    protected void SelectRandomSelectable ()
    {
      // Unity's overloaded null also catches a destroyed component, which matters when this runs
      // from InvokeRepeating.
      if ( this == null || currentSelectedContainer == null || gameObject == null )
      {
        return;
      }

      string currentSelectableTag = currentSelectedContainer.labels[0];
      if ( ButtonDashboard.selectableContainers.ContainsKey( currentSelectableTag ) && ButtonDashboard.selectableContainers[currentSelectableTag].Count > 0 )
      {
        foreach ( ButtonDashboard eventDataTargetContainer in ButtonDashboard.selectableContainers[currentSelectableTag] )
        {
          if ( eventDataTargetContainer.IsInteractable() && eventDataTargetContainer.IsActive() && !eventDataTargetContainer.IsDestroyed() )
          {
            Log( "Dashboard", "Found to default select " + eventDataTargetContainer.gameObject.name );
            SetSelectedGameObject( eventDataTargetContainer.gameObject );
            break;
          }
        }
      }
      else
      {
        Log( "Dashboard", "selectableContainers is empty " + currentSelectableTag );
      }

      // If nothing qualified, polls every 0.1 s until a button appears, for example while a modal
      // is still building; a success stops the polling.
      if ( currentSelectedGameObject == null )
      {
        if ( !IsInvoking( "SearchUntilSomethingIsSelected" ) )
        {
          InvokeRepeating( "SearchUntilSomethingIsSelected", 0.1f, 0.1f );
        }
      }
      else
      {
        CancelInvoke( "SearchUntilSomethingIsSelected" );
      }
    }

    protected void SearchUntilSomethingIsSelected ()
    {
      SelectRandomSelectable();
    }

    public GameObject currentSelectedGameObject
    {
      get { return m_CurrentSelected; }
    }

    public bool alreadySelecting
    {
      get { return m_SelectionGuard; }
    }

    /// <summary>
    /// Selecting the object already selected does nothing and sends no deselect or select events.
    /// </summary>
    public void SetSelectedGameObject ( GameObject selected )
    {
      if ( m_SelectionGuard )
      {
        Debug.LogError( "Attempting to select " + selected + "while already selecting an object." );
        return;
      }

      m_SelectionGuard = true;
      if ( selected == m_CurrentSelected )
      {
        m_SelectionGuard = false;
        return;
      }

      Log( "Dashboard", "Selection: new (" + selected + ") old (" + m_CurrentSelected + ")" );
      DeselectCurrentObject( false );

      m_CurrentSelected = selected;

      // The shared event carries the new selection so select handlers can read it.
      dummybaseEvent.selectedObject = m_CurrentSelected;
      ExecuteEvents.Execute( m_CurrentSelected, dummybaseEvent, ExecuteEvents.selectHandler );
      // Cleared before the debug rename, so only the deselect and select handlers fall under the
      // guard.
      m_SelectionGuard = false;

      if ( enabledLogging )
      {
        //Show visual who is selected for debugging
        selected.name = selected.name + "_SELECTED";
      }
    }

    public IEventBus GetInputBus ()
    {
      return playerInputBus;
    }
  }
}

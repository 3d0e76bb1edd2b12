using Jalbelio.Base;
using Jalbelio.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalbelio.SplitTests;
using static Jalbelio.Events.StickyChannel;
using HintPowerUp;

/// <summary>
/// Manages the highlighting of the hint button.
/// </summary>
public class HintButton : MHBehaviour, IPointerClickHandler {
 
  private IEventBus boardBus;
  private Image ImageLightBulb;  
  private Image ImageRays;
  private ThrottleCallback clickEvent;
  private Button button;
  
  /// <summary>
  /// Both default to TRUE and are only changed by the split-test reply, so without data the button
  /// is shown and always lit.
  /// </summary>
  private bool isHintAvailable = true ;
  private bool isAlwaysHighlighted = true ;

  public bool lighted;
  public Sprite bulbActive;
  public Sprite bulbInactive;
  
  public void AttachToBoardBus(IEventBus bus) {
    boardBus = bus;

    Transform imageLightBulb = gameObject.transform.Find("ImageLightBulb");
    if (imageLightBulb != null) {
      ImageLightBulb = imageLightBulb.GetComponent<Image>();
    }
    Transform imageRays = gameObject.transform.Find("ImageRays");
    if (imageRays != null) {
      ImageRays = imageRays.GetComponent<Image>();
    }
        
    button = gameObject.GetComponent<Button>();

    // Clicks go through ThrottleCallback so rapid taps do not each publish a hint request.
    clickEvent = new ThrottleCallback(() => { boardBus.Publish(new BoardChannel.HintActionEvent()); }, "HintButton");
    clickEvent.debug = true;

    RequestValuesForSplitTests();

    // Add listeners after all the initializations.
    AddListeners();
  }

  private void RequestValuesForSplitTests() {
    SplitTestsManager splitTestsManager = null;

    // If this async reply arrives only later, the SetActive and highlight below have already run
    // with the default values: the reply sets the button's visibility itself, and AtHintState
    // reads the highlight flag at the next hint state.
    EventBus.Instance.AddListener<ProviderRequestAsync<SplitTestsManager>>(this, delegate(ProviderRequestAsync<SplitTestsManager> ev) {
      splitTestsManager = ev.instance;
      if (splitTestsManager != null && splitTestsManager.HasData()) {
        isHintAvailable = splitTestsManager.GetCurrentData().GetValueFor("hint_button_available", "TRUE").AsBool;
        isAlwaysHighlighted = splitTestsManager.GetCurrentData().GetValueFor("hint_button_always_highlighted", "TRUE").AsBool;
        gameObject.SetActive(isHintAvailable);
      }
    });

    // Make hint button enabled/ disabled.
    gameObject.SetActive(isHintAvailable);

    if (isAlwaysHighlighted) {
      // Always highlighted.
      AtHintState(new BoardChannel.HintStateEvent(HintPowerUp.HintState.Lighted));
    }
  }

  private void AddListeners() {
    boardBus.AddListener<BoardChannel.HintStateEvent>(this, AtHintState);
    
    EventBus.Instance.AddListener<GameChannel.BeforeStopGame>(this, AtBeforeStopGame);
  }

  public void AtBeforeStopGame(GameChannel.BeforeStopGame e) {
    try {
      EventBus.Instance.RemoveAllListeners(this);
      boardBus.RemoveAllListeners(this);
      this.boardBus = null;
    } catch (System.Exception ex) {
      Debug.LogException(ex);
    }

  }

  /// <summary>
  /// At hint state disables the hint button if the state is of type NONE. Enables it otherwise.
  /// </summary>
  protected void AtHintState(BoardChannel.HintStateEvent stateEvent) {
    // A destroyed Unity object compares equal to null, so events reaching a destroyed button are
    // ignored.
    if (gameObject == null) {
      return;
    }
    if (stateEvent.state == HintPowerUp.HintState.Lighted) {
      lighted = true;
    } else {
      lighted = false;
    }

    // With always-highlighted on, any state from the board bus, Off included, still ends up lit.
    if (isAlwaysHighlighted) {
      lighted = true;
    }

    // Change the button active state only if the button was injected.
    if (button != null && button.IsActive()) {
      button.interactable = lighted;
    }

    if (ImageLightBulb != null) {
      ImageLightBulb.sprite = lighted ? bulbActive : bulbInactive;
    }

    if (ImageRays != null) {
      ImageRays.enabled = lighted;
    }
  }

  public void OnPointerClick(PointerEventData e) {
    if (clickEvent != null) {
      clickEvent.Trigger();
    }
  }
}

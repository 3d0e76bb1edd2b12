using Jalbelio.Base;
using Jalbelio.Events;
using AlraVex;
using UnityEngine;

namespace HintPowerUp {
  /// <summary>
  /// Laysthe logic for hint calculation.
  /// </summary>
  public class HintManager : MHModel {

    private IEventBus solitaireBoardBus;
    private HintStrategy hintStrategy;

    private bool gameStarted = false;
    private bool shouldIgnoreHintState = false;

    // Hint Manager. Allows strategy injecting.
    public HintManager(IEventBus bus, HintStrategy requestedStrategy) {
      this.solitaireBoardBus = bus;
      this.hintStrategy = requestedStrategy;
      Init();
    }

    public void Init() {
      solitaireBoardBus.AddListener<BoardChannel.HintActionEvent>(this, AtHintAction);
      solitaireBoardBus.AddListener<BoardChannel.AfterCardsReachedDestination>(this, AtAfterCardsReachedDestination);
      solitaireBoardBus.AddListener<BoardChannel.AfterCardTurnFace>(this, AtAfterCardTurnFace);
      solitaireBoardBus.AddListener<BoardChannel.DeckReset>(this, AtDeckReset);
      solitaireBoardBus.AddListener<BoardChannel.UndoDeckReset>(this, AtUndoDeckReset);
      solitaireBoardBus.AddListener<BoardChannel.SendToFoundationAnimationStarted>(this, AtSendToFoundationAnimationStarted);
      solitaireBoardBus.AddListener<BoardChannel.SendToFoundationAnimationFinished>(this, AtSendToFoundationAnimationFinished);

      EventBus.Instance.AddListener<GameChannel.StartGame>(this, AtStartGame);
    }

    public void AtStartGame(GameChannel.StartGame e) {
      gameStarted = true;
      CheckHintState();
    }

    public void AtDeckReset(BoardChannel.DeckReset e) {
      // State events before StartGame are ignored, so the button stays as set until the game
      // starts and AtStartGame does the first check.
      if (!gameStarted) {
        return;
      }
      CheckHintState();
    }

    public void AtUndoDeckReset(BoardChannel.UndoDeckReset e) {
      if (!gameStarted) {
        return;
      }
      CheckHintState();
    }

    public void AtAfterCardsReachedDestination(BoardChannel.AfterCardsReachedDestination e) {
      if (!gameStarted) {
        return;
      }
      CheckHintState();
    }

    public void AtAfterCardTurnFace(BoardChannel.AfterCardTurnFace e) {
      if (!gameStarted) {
        return;
      }
      CheckHintState();
    }

    public void AtSendToFoundationAnimationStarted(BoardChannel.SendToFoundationAnimationStarted e) {
      // While a card flies to the foundation the button is forced off and every CheckHintState
      // call is skipped until the finish event clears the flag.
      shouldIgnoreHintState = true;
      solitaireBoardBus.Publish(new BoardChannel.HintStateEvent(HintState.Off));
    }

    public void AtSendToFoundationAnimationFinished(BoardChannel.SendToFoundationAnimationFinished e) {
      shouldIgnoreHintState = false;
      CheckHintState();
    }

    /// <summary>
    /// If there is no hint other than drawing a card or resetting the deck it publishes an event that
    /// notifies interface to disable the button. Otherwise it notifies interface to light it.
    /// </summary>
    public void CheckHintState() {
      if (shouldIgnoreHintState) {
        return;
      }
      Hint hint = hintStrategy.getAvailableHint();
      // Drawing or resetting the deck is always possible, so it does not light the button; only a
      // real card move does.
      bool isNoneHintType = hint == null || hint.GetHintType() == HintType.DrawCard || hint.GetHintType() == HintType.ResetDeck;
      HintState state;
      if (isNoneHintType) {
        state = HintState.Off;
      } else {
        state = HintState.Lighted;
      }
      solitaireBoardBus.Publish(new BoardChannel.HintStateEvent(state));
    }

    /// <summary>
    /// Calculates the next best hint based on the board state.
    /// Sends a board event to inform the view about a new hint animation request.
    /// </summary>
    public void AtHintAction(BoardChannel.HintActionEvent actionEvent) {
      // The hint is worked out again on each click rather than reused from the last
      // CheckHintState, so it matches the current board.
      Hint hint = hintStrategy.getAvailableHint();
      if (hint == null) {
        this.Log("AtHintAction No hint available");
        return;
      }

      this.Log("AtHintAction Request hint animation of type " + hint.GetHintType());
      solitaireBoardBus.Publish(new BoardChannel.HintAnimationRequestEvent(hint));
    }
  }
}

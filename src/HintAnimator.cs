/*
 * Plays the on-board hint animation for a solitaire board. Init binds it to one board, subscribes
 * to board and game events, and reserves a moving pile of its own. A hint request highlights the
 * hint's source and wiggles the card, deck-reset object or magic button with a DOTween sequence.
 * For card hints it then slides a pooled clone of the card, carried by the reserved pile, toward
 * the destination pile. The `animating` flag spans the whole run, so overlapping requests are
 * rejected, and touches, pauses, deck resets and game stops cut the run short through
 * stopAnimation.
 */
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.MHResources;
using AlraVex;
using System;
using HintPowerUp;
using UnityEngine;

/// <summary>
/// Manages the animation of hints.
/// </summary>
public class HintAnimator : MHBehaviour {

  private SolitaireBoardKlondikeVM boardViewModel;
  private IEventBus solitaireBoardBus;

  /// <summary>
  /// Set when the shake starts. It is cleared only when a shake with no destination completes, or
  /// when the clone's move finishes.
  /// </summary>
  private bool animating = false;
  private GameObject currentlyAnimatedGO;
  private GameObject clonedCard;

  private CardViewModel sourceCard;
  private CardPileViewModel sourcePile;
  private CardViewModel destinationCard;
  private CardPileViewModel destinationPile;

  /// <summary>
  /// Taken once in Init and marked reserved. Its view carries each clone toward the destination.
  /// </summary>
  protected MovingPileModel reservedMovingPile;
  protected CardPileViewModel reservedMovingPileView;
  protected Sequence runningRotateAnim;
  protected Tweener runningMoveAnim;

  /// <summary>
  /// Shared by all runs. It holds the shaken object's scale from the latest start, which the
  /// shake's completion handler restores.
  /// </summary>
  protected Vector3 oldScale;

  public delegate void AtFinish(bool success);
  public GameObject deckReset;
  public GameObject buttonMagic;

  public bool magicHintEnabled = true;
  public float minScaleMagicAnimation = 0.9f;
  private AtFinish callback;

  void Start() {
    // MUST BE.
    base.Start();
  }

  /// <summary>
  /// Initialize the hint animator. Must be called with a valid board view model to bind to,
  /// a reference to the game object that resets the deck and the magic hint button. 
  /// </summary>
  public void Init(SolitaireBoardKlondikeVM boardViewModel, GameObject deckReset, GameObject buttonMagic) {
    this.deckReset = deckReset;
    this.buttonMagic = buttonMagic;
    this.boardViewModel = boardViewModel;

    // It needs a reference to the view AND THE MODEL of the board in order to pass it down to MoveFieldVM which needs it for lots of logic checks.
    this.solitaireBoardBus = boardViewModel.getModel().myBus;

    // The board bus comes from the board model, so these listeners hear only this board's events.
    // RemoveListeners drops them again on StopGame.
    solitaireBoardBus.AddListener<BoardChannel.HintAnimationRequestEvent>(this, AtHintAnimationRequest);
    solitaireBoardBus.AddListener<BoardChannel.MovingPileAnimateTo>(this, AtMovingPileAnimateTo);
    solitaireBoardBus.AddListener<BoardChannel.TouchCard>(this, AtTouchCard);
    solitaireBoardBus.AddListener<BoardChannel.DeckReset>(this, AtDeckReset);

    EventBus.Instance.AddListener<GameChannel.PauseGame>(this, AtPauseGame);
    EventBus.Instance.AddListener<GameChannel.BeforeStopGame>(this, AtBeforeStopGame);
    EventBus.Instance.AddListener<GameChannel.StopGame>(this, AtStopGame);

    // Init throws if no free moving pile exists, so it must run while the board still has one
    // spare.
    reservedMovingPile = boardViewModel.getModel().GetFirstFreeMovingPile(includeViewInTransit: true);
    if (reservedMovingPile == null) {
      throw new UnityException("Hint cannot GetFirstFreeMovingPile. I Want My Own Pile!!");
    }
    reservedMovingPile.SetReserved("hint");
    reservedMovingPileView = boardViewModel.pileModelToViewModel[reservedMovingPile];
  }

  private void InterruptAnimation() {
    // Without this guard, stopAnimation could run on tweens that are already idle. The guard makes
    // repeated interrupts a no-op.
    if (animating) {
      stopAnimation();
    }
  }

  /// <summary>
  /// At touch card, interrupt a running animation if one is under way.
  /// </summary>
  public void AtTouchCard(BoardChannel.TouchCard e) {
    InterruptAnimation();
  }

  public void AtMovingPileAnimateTo(BoardChannel.MovingPileAnimateTo e) {
    InterruptAnimation();
  }

  public void AtDeckReset(BoardChannel.DeckReset e) {
    InterruptAnimation();
  }
  
  public void AtHintAnimationRequest(BoardChannel.HintAnimationRequestEvent animationRequest) {
    // A request is ignored rather than queued while this or any other board animation runs.
    if (animating || boardViewModel.getModel().IsBoardBusyWithAnimation()) {
      Logger.Info("animation in progress, ignore request ");
      return;
    }
    if (animationRequest.shouldBeTracked) {
      solitaireBoardBus.Publish(new BoardChannel.HintActionEventValid());
    }

    GameObject animatedGO = null;
    GameObject originalParent = null;
    Vector3 originalLocalPosition = Vector3.zero;

    // The closure captures the locals below. Only the ResetDeck and Magic cases fill them, so for
    // card hints it does nothing. It is invoked only when a shake with no destination completes;
    // it moves the borrowed object back under its old parent, to its old local position, as the
    // first sibling.
    callback = delegate(bool result) {
      if (animatedGO != null && originalParent != null) {
        GameObjectHelper.SetParentKeepScale(animatedGO, originalParent);
        animatedGO.transform.localPosition = originalLocalPosition;
        animatedGO.transform.SetAsFirstSibling();
      }
    };

    switch (animationRequest.hint.GetHintType()) {
      case HintPowerUp.HintType.CardMove:
      case HintPowerUp.HintType.DrawCard:
        Card sourceCardModel = animationRequest.hint.GetCard();
        if (sourceCardModel == null) {
          throw new UnityException("Animation request returned hint.GetCard");
        }
        if (!boardViewModel.cardModelToViewModel.ContainsKey(sourceCardModel)) {
          if (boardViewModel.cardModelToViewModel.Count == 0) {
            throw new UnityException("Animation request - cardModelToViewModel is empty (maybe the game has ended)");
          } else if (!boardViewModel.getModel().isMyCard(sourceCardModel)) {
            throw new UnityException("Animation request - try to animate a card from another board.");
          }
          throw new UnityException("Animation request - boardViewModel.cardModelToViewModel does not contain Card");
        }
        
        CardViewModel newSourceCard = boardViewModel.cardModelToViewModel[sourceCardModel];
        // The previous source and destination are dehighlighted only when the source card changes.
        // Repeating the same hint keeps the existing highlights.
        if (newSourceCard != sourceCard) {
          if (sourceCard) {
            solitaireBoardBus.Publish(new BoardChannel.RequestCardDehighlight(sourceCard));
          }
          if (destinationCard) {
            solitaireBoardBus.Publish(new BoardChannel.RequestCardDehighlight(destinationCard));
          } else if (destinationPile) {
            solitaireBoardBus.Publish(new BoardChannel.RequestPileDehighlight(destinationPile));
          }
        }
        sourceCard = newSourceCard;

        solitaireBoardBus.Publish(new BoardChannel.RequestCardHighlight(sourceCard));

        destinationPile = boardViewModel.pileModelToViewModel[animationRequest.hint.GetDestination()];
        // If the destination pile is empty, destinationCard is null. onHintAnimationFinished then
        // highlights the pile instead of a card.
        destinationCard = destinationPile.GetCardViewCount() > 0 ? destinationPile.GetLastCardView() : null;

        // Passing the destination pile chains the clone move after the shake.
        DoHintRotateAndTranslateAnimation(sourceCard.gameObject, sourceCard.container, destinationPile, callback);
        break;

      case HintPowerUp.HintType.ResetDeck:      
        animatedGO = deckReset;

        originalParent = animatedGO.transform.parent.gameObject;
        originalLocalPosition = animatedGO.transform.localPosition;
        // The object is lifted onto the board's animation layer for the shake. The callback later
        // reparents it back.
        GameObjectHelper.SetParentKeepScale(animatedGO, boardViewModel.animationLayer);

        // This case does not touch destinationPile or destinationCard, so those still refer to the
        // previous card hint.
        CardPileViewModel newSourcePile = boardViewModel.pileModelToViewModel[animationRequest.hint.GetSource()];
        if (newSourcePile != sourcePile) {
          if (sourcePile) {
            solitaireBoardBus.Publish(new BoardChannel.RequestPileDehighlight(sourcePile));
          }
          if (destinationCard) {
            solitaireBoardBus.Publish(new BoardChannel.RequestCardDehighlight(destinationCard));
          } else if (destinationPile) {
            solitaireBoardBus.Publish(new BoardChannel.RequestPileDehighlight(destinationPile));
          }
        }
        sourcePile = newSourcePile;

        solitaireBoardBus.Publish(new BoardChannel.RequestPileHighlight(sourcePile));
        // A null destination means the shake ends the run and calls the callback.
        DoHintRotateAndTranslateAnimation(animatedGO, animatedGO, null, callback);
        break;

      case HintPowerUp.HintType.Magic:
        // When disabled, the method returns before reparenting the button, so nothing needs
        // restoring.
        if (!magicHintEnabled)
          return;
        animatedGO = buttonMagic;

        originalParent = animatedGO.transform.parent.gameObject;
        originalLocalPosition = animatedGO.transform.localPosition;
        GameObjectHelper.SetParentKeepScale(animatedGO, boardViewModel.animationLayer);

        DoHintRotateAndTranslateAnimation(animatedGO, animatedGO, null, callback, minScaleMagicAnimation);
        break;
    }
  }

  private void DoHintRotateAndTranslateAnimation(GameObject animatedObject, GameObject shakeObject, CardPileViewModel toPile, AtFinish callback, float scaleMin = 0.9f) {
    animating = true;
    currentlyAnimatedGO = animatedObject;
    
    // Timeline, for a 0.9 minimum scale: scale to 0.9 while tilting to +3 degrees over 0–0.2 s,
    // then scale to 1.1 while tilting to −3 degrees over 0.2–0.28 s. Three rounds of −3/+3 at 0.08
    // s each run to 0.76 s, and settling to scale 1 and zero rotation ends at 0.96 s.
    runningRotateAnim = DOTween.Sequence();
    Vector3 toLocalRotate1 = new Vector3(0, 0, 3f);
    Vector3 toLocalRotate2 = new Vector3(0, 0, -3f);
    oldScale = shakeObject.transform.localScale;

    // Append places a tween at the sequence's current end. Insert places it at an absolute time
    // without lengthening the sequence.
    runningRotateAnim.Append(shakeObject.transform.DOScale(scaleMin, 0.2f));
    runningRotateAnim.Insert(0, shakeObject.transform.DOLocalRotate(toLocalRotate1, 0.2f));
    runningRotateAnim.Append(shakeObject.transform.DOScale(1.1f, 0.08f));
    runningRotateAnim.Insert(0.2f, shakeObject.transform.DOLocalRotate(toLocalRotate2, 0.08f));

    int howMuchRepeat = 3;
    for (int i = 0; i < howMuchRepeat; i++) {
      runningRotateAnim.Append(shakeObject.transform.DOLocalRotate(toLocalRotate2, 0.08f));
      runningRotateAnim.Append(shakeObject.transform.DOLocalRotate(toLocalRotate1, 0.08f));
    }
    runningRotateAnim.Append(shakeObject.transform.DOScale(1f, 0.1f));
    runningRotateAnim.Append(shakeObject.transform.DOLocalRotate(Vector3.zero, 0.1f));
    // Rotation and the saved scale are restored exactly here, because the tweens only approach
    // them. `animating` stays true when the move follows, and the move clears it at its finish.
    runningRotateAnim.OnComplete(delegate() {
      shakeObject.transform.localRotation = Quaternion.identity;
      shakeObject.transform.localScale = oldScale;
      currentlyAnimatedGO = null;
      runningRotateAnim = null;
      if (toPile != null) {
        DoHintMoveAnimation(animatedObject, toPile);
      } else {
        callback(false);
        animating = false;
      }
    });
    runningRotateAnim.Play();
  }

  private void DoHintMoveAnimation(GameObject card, CardPileViewModel toPile) {
    // Move the reserved hint pile near the animated card in order to get clone the latter.

    // With the real pile view.
    reservedMovingPileView.transform.position = card.transform.position;
    
    // Clone the card so we can animate it.
    clonedCard = PoolManager.SpawnObject(ResourceLoader.LoadPrefab("Card", "Card"));
    // The clone is a child of the reserved pile view, so moving the pile carries the clone with
    // it.
    clonedCard.transform.SetParent(reservedMovingPileView.transform);
    GameObjectHelper.ResetLocalPositionScaleRotation(clonedCard);
    CardViewModel clonedCardModel = clonedCard.GetComponent<CardViewModel>();
    Card cardModel = card.GetComponent<CardViewModel>().GetCard();
    // A separate Card model holds the same suit and value, so the clone's highlight and face state
    // are set without touching the real card's model.
    Card newCardModel = new Card(cardModel.Suit, cardModel.Value);

    if (cardModel.IsFaceUp()) {
      newCardModel.TurnFaceUp(false);
    }
    clonedCardModel.AttachModel(newCardModel);
    clonedCardModel.GetCard().SetHighlight(CardHighlight.NOT_HIGHLIGHTED);
    // And keep it simple without animations.
    clonedCardModel.enabled = false;

    // Disable interactibility on the hint card so it does not offer it back to the moving system. It would steal our hint.
    clonedCardModel.SetInteractibility(false);

    // Calculate position of destination with local coordinate space of reservedMovingPileView, this way we'll get the local space of the destination, without any transformations of the hint pile.
    Vector3 localDestination = reservedMovingPileView.transform.InverseTransformPoint(toPile.GetLastCardView() == null ? toPile.gameObject.transform.position : toPile.GetNextVisibleCardPosition());
    
    //prepare the move animation.
    runningMoveAnim = reservedMovingPileView.transform.DOLocalMove(localDestination, 1.5f).SetRelative(true)
      .SetEase(Ease.OutCubic)
      .OnComplete(() => onHintAnimationFinished());
    runningMoveAnim.Play();

    // The fade-out runs on the clone's children alongside the move.
    AnimationHelper.StartAllAnimationsInChildren(clonedCard.gameObject, "hint_fade_out");
  }

  public void onHintAnimationFinished() {
    if (clonedCard == null) {
      Debug.LogError("onHintAnimationFinished clonedCard is null, cannot release it");
    } else {
      //Reenable interactibility after the move animation is fiished. This allows the user to click the card for free. It was disabled so its double doesn't iunterfere with the hint.
      clonedCard.GetComponent<CardViewModel>().SetInteractibility(true);
      // Interactivity is restored before release, so the pooled card is interactive the next time
      // it is spawned.
      PoolManager.ReleaseObject(clonedCard);
    }
    animating = false;
    runningMoveAnim = null;

    // Reset highlighting
    if (destinationCard) {
      // The destination gets its highlight only now, after the clone arrives. The source highlight
      // set at request time is not cleared here.
      solitaireBoardBus.Publish(new BoardChannel.RequestCardHighlight(destinationCard));
    } else if (destinationPile) {
      solitaireBoardBus.Publish(new BoardChannel.RequestPileHighlight(destinationPile));
    }
  }

  /// <summary>
  /// 유저가 터치하면 중단하고, 화면에서 없어지기 전에 중단하면 원래상태로 보여준다.
  /// </summary>
  public void stopAnimation() {
    if (runningRotateAnim != null) {
      // Kill(true) completes the tween before killing it, which runs its OnComplete handler.
      // Killing the shake can therefore start the clone move or call the restore callback. The
      // move check below then completes that move at once, and onHintAnimationFinished releases
      // the clone and clears `animating`.
      runningRotateAnim.Kill(true);
      runningRotateAnim = null;
    }
    if (runningMoveAnim != null) {
      runningMoveAnim.Kill(true);
      runningMoveAnim = null;
    }
    // Reset
    if (currentlyAnimatedGO) {
      // DOKill also stops any other tweens on this transform. Scale is reset to one rather than to
      // oldScale.
      currentlyAnimatedGO.transform.DOKill(true);
      currentlyAnimatedGO.transform.localRotation = Quaternion.identity;
      currentlyAnimatedGO.transform.localScale = Vector3.one;

      currentlyAnimatedGO = null;
    }
  }

  private void AtPauseGame(GameChannel.PauseGame e){
    InterruptAnimation();
  }
  // Game Stop.
  private void AtBeforeStopGame(GameChannel.BeforeStopGame e) { 
    InterruptAnimation();
  }

  // Game Stop.
  private void AtStopGame(GameChannel.StopGame e) {
    try {
      InterruptAnimation();
      // Both buses drop every listener of this object. Later board or game events no longer reach
      // it.
      RemoveListeners();
    } catch (Exception ex) {
      Debug.LogException(ex);
    }
  }

  private void RemoveListeners() {
    solitaireBoardBus.RemoveAllListeners(this);
    EventBus.Instance.RemoveAllListeners(this);
  }

  /// <summary>
  /// 화면이 중단해지면 앨림을 멈춘다.
  /// </summary>
  /// <param name="pauseStatus">If set to <c>true</c> pause status.</param>
  private void OnApplicationPause(bool pauseStatus) {
    // Unity passes true when the application loses focus into the background. Only then is the run
    // interrupted.
    if(pauseStatus) {
      InterruptAnimation();
    }
  }
}

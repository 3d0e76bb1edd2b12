/*
 * Shows the player's magic count, asks the board for magic when clicked, and animates the magic
 * card as it leaves its pile. A click publishes MagicActionEvent and blocks further clicks until
 * the currency quantity updates, a shop modal finishes or magic is re-enabled. When the board
 * announces WhichCardWillMoveWithMagic, the button publishes CardMovedByMagic, which this button
 * also handles. It flies a star to the card, then lifts the card one card height, flips it and
 * starts a coroutine that publishes an animated move along a moving pile reserved at attach time.
 * AttachToBoardBus must run before any board-dependent handler, and BeforeStopGame removes
 * listeners and undoes an unfinished animation.
 */
using DG.Tweening;
using Jalbelio.Base;
using System;
using System.Collections;
using Jalbelio.Events;
using AlraVex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalbelio.Currencies;

public class MagicButton : MHBehaviour, IPointerClickHandler
{
	/// <summary>
	/// Used as both the first delay and the repeat period, in seconds, for the spin-and-glow
	/// animation started in Start.
	/// </summary>
	private static float WAIT_TIME_BETWEEN_MAGIC_BTN_FLIP_ANIMATION = 15f;
	public Text magicQuantityText;
	public ParticleSystem animatedStars;
	public ParticleSystem[] animatedBeingBehindSparkles;
	public GameObject movingStar;
	
	private Animator flipStarsAnimator;
	public Image magicQuantityBackgroundImage;
	public Sprite magicQuantityNormalImage;
	public Sprite magicQuantityDisabledImage;
	private bool disabledMagicBtn;
	/// <summary>
	/// Gates OnPointerClick and the sparkle repeat. It is cleared by a click, an opened shop or the
	/// Disabled state, and set again by a quantity update, a finished shop or the Enabled state.
	/// </summary>
	private bool canPressButton = true;
	
	private SolitaireBoardKlondikeVM boardViewModel;
	/// <summary>
	/// Tagged "magic" once per attach and handed to every animated magic move, so the card always
	/// travels on this pile.
	/// </summary>
	protected MovingPileModel reservedMovingPile ;
	protected Coroutine magicCardAnimationCoroutine;
	protected BoardChannel.AnimateBeingBehind lastBeingEvent;
	private Card animatedMagicCard;
	public static float MAGIC_CARD_VERTICAL_TRANSLATION_FROM_PILE_DURATION = 0.5f;
	private Tween cardRevealAnimation;
	private Tween starTranslationAnimation;
	private CardPileModel magicCardInitialPile;
	/// <summary>
	/// True from the end of the reveal until the move callback runs. While true, AtBeforeStopGame
	/// restores animatedMagicCard and rearranges magicCardInitialPile.
	/// </summary>
	private bool animationOngoing;

	public void AttachToBoardBus (SolitaireBoardKlondikeVM myBoardView)
	{		
		boardViewModel = myBoardView;
		reservedMovingPile = boardViewModel.getModel().GetFirstFreeMovingPile(true);
		reservedMovingPile.SetReserved("magic");
		AddListeners();
	}
	
	private void AddListeners ()
	{
		EventBus.Instance.AddListener<CurrenciesChannel.UpdateCurrencyQuantity<Currency.Magic>>(this, AtMagicQuantityUpdate);
		boardViewModel.getModel().myBus.AddListener<BoardChannel.MagicStateEvent>(this, AtMagicStateEvent);
		// strip away events when game is stopped
		EventBus.Instance.AddListener<GameChannel.BeforeStopGame>(this, AtBeforeStopGame);

		EventBus.Instance.AddListener<ShopChannel.ShopModalOpened>(this, (ShopChannel.ShopModalOpened ev) =>
        {
            UpdateCanPress(false);
        });

        EventBus.Instance.AddListener<ShopChannel.ShopModalFinished>(this, (ShopChannel.ShopModalFinished ev) =>
        {
            UpdateCanPress(true);
        });

        EventBus.Instance.AddListener<ShopChannel.ConvertDuringRoundOpened>(this, (ShopChannel.ConvertDuringRoundOpened ev) =>
        {
            UpdateCanPress(false);
        });

        EventBus.Instance.AddListener<ShopChannel.ConvertDuringRoundFinished>(this, (ShopChannel.ConvertDuringRoundFinished ev) =>
        {
            UpdateCanPress(true);
        });

		EventBus.Instance.AddListener<BoardChannel.AnimateMagicButton>(this, AtAnimateMagicButton);
		EventBus.Instance.AddListener<BoardChannel.AnimateBeingBehind>(this, AtAnimateBeingBehindMagic);
		boardViewModel.getModel().myBus.AddListener<BoardChannel.CardMovedByMagic>(this, AtCardMovedByMagic);
		boardViewModel.getModel().myBus.AddListener<BoardChannel.WhichCardWillMoveWithMagic>(this, AtWhichCardWillMoveWithMagic);
	}
	
	public void AtCardMovedByMagic ( BoardChannel.CardMovedByMagic e )
	{
		TranslateStarFromButtonToMagicCard( e );
	}

	private void UpdateCanPress( bool canPress )
	{
		canPressButton = canPress;
		UpdateMagicSparkleAnimationState();
	}

	void TranslateStarFromButtonToMagicCard(BoardChannel.CardMovedByMagic e)
	{
		movingStar.gameObject.transform.SetParent(movingStar.transform.parent);
		GameObjectHelper.ResetLocalPositionScaleRotation(movingStar.gameObject);
		movingStar.gameObject.SetActive(true);
		movingStar.gameObject.transform.SetParent(boardViewModel.animationLayer.transform);
		// The star flies in world space, since it is parented to the animation layer. When it
		// lands after 0.4 s, the callback starts the card reveal, and the star is hidden and put
		// back under the button.
		starTranslationAnimation = movingStar.gameObject.transform.DOMove(e.cardViewModel.transform.position, 0.4f);
		starTranslationAnimation.OnComplete(() => {
				e.callback();
				movingStar.gameObject.SetActive(false);
				movingStar.gameObject.transform.SetParent(transform);
			});
	}

	public void AtAnimateMagicButton(BoardChannel.AnimateMagicButton e)
	{
		if (animatedStars == null)
		{
			Logger.Error("AtAnimateMagicButton animatedStars is null");
			return;
		}
		animatedStars.Play();
	}

	public void AtAnimateBeingBehindMagic (BoardChannel.AnimateBeingBehind e)
	{
		lastBeingEvent = e;
		UpdateMagicSparkleAnimationState();
	}

	private void UpdateMagicSparkleAnimationState ()
	{
		// Sparkles repeat every 3 seconds after a 2 second delay, and only while the last event
		// asks for animation and the button can be pressed; one repeat runs at a time.
		if (lastBeingEvent != null && lastBeingEvent.shouldAnimate && canPressButton)
		{
			// Without this check, a repeat call would restart the 2 s delay and stack invocations.
			if (!IsInvoking(nameof(MagicButtonSparkle)))
			{
				InvokeRepeating(nameof(MagicButtonSparkle), 2, 3);
			}
		}
		else
		{
			CancelInvoke(nameof(MagicButtonSparkle));
		}
	}

	private void Start()
	{
		base.Start();
		// Passing null fetches the count at startup, since the handler never reads its argument.
		AtMagicQuantityUpdate(null);
		InvokeRepeating(nameof(MagicButtonSpinAndGlow), WAIT_TIME_BETWEEN_MAGIC_BTN_FLIP_ANIMATION, WAIT_TIME_BETWEEN_MAGIC_BTN_FLIP_ANIMATION);		
	}

	protected void AtMagicQuantityUpdate(CurrenciesChannel.UpdateCurrencyQuantity<Currency.Magic> ev)
	{
		// The text changes only when the currency system calls back. Any quantity change,
		// including the -1 charged after a magic move, also re-enables pressing.
		EventBus.Instance.Publish(new CurrenciesChannel.GetAvailableCurrency<Currency.Magic>(
			new CurrenciesChannel.UserAvailableCurrency((int magic) => 
			{ 
				magicQuantityText.text = magic.ToString(); 
			})));
		canPressButton = true;
	}

	protected void AtMagicStateEvent (BoardChannel.MagicStateEvent stateEvent) {
		// While disabled, the spin-glow and sparkle callbacks return early.
		disabledMagicBtn = stateEvent.state == MagicPowerUp.MagicState.Disabled;
		if (stateEvent.state == MagicPowerUp.MagicState.Disabled)
		{
			// Both branches change the Button's interactable flag and the press gate. The sprite
			// is swapped only when both image references are set.
			GetComponent<Button>().interactable = false;
			canPressButton = false;
			if (magicQuantityBackgroundImage != null && magicQuantityDisabledImage != null)
			{
				magicQuantityBackgroundImage.sprite = magicQuantityDisabledImage;
			}
		}
		else
		{
			GetComponent<Button>().interactable = true;
			canPressButton = true;
			if (magicQuantityBackgroundImage != null && magicQuantityNormalImage != null)
			{
				magicQuantityBackgroundImage.sprite = magicQuantityNormalImage;
			}			
		}
	}
	
	//when magic button is clicked
    public void OnPointerClick (PointerEventData e)
    {
		if(canPressButton) 
		{
			// The gate is cleared only after a successful publish. If the publish throws, the
			// exception is logged and the button stays pressable.
			try
			{

				boardViewModel.getModel().myBus.Publish(new BoardChannel.MagicActionEvent());
				canPressButton = false;
			}
			catch(Exception x)
			{
				UnityEngine.Debug.LogException(x);
			}
		}
	}

	public void AtBeforeStopGame(GameChannel.BeforeStopGame e)
	{
		// Copied because RemoveListeners nulls boardViewModel, and the source pile still needs
		// rearranging below.
		SolitaireBoardKlondikeVM board = boardViewModel;
		RemoveListeners();
		StopMagicSparkleAnim();
		if (cardRevealAnimation != null)
		{
			cardRevealAnimation.PlayBackwards();
		}
		if(starTranslationAnimation != null)
		{
			// Killing with completion runs OnComplete, so the reveal callback fires.
			// AnimateMagicCardReveal then returns at once, because boardViewModel is already null.
			starTranslationAnimation.Kill(true);
		}
		// Only when the card was lifted but its move has not finished: it stops the coroutine,
		// flips the card down, turns off its trail, clears the arrange flag and rearranges the
		// source pile's views.
		if (animationOngoing)
		{
			if (magicCardAnimationCoroutine != null)
			{
				MHModel.mono.StopCoroutine(magicCardAnimationCoroutine);
			}
			animatedMagicCard.TurnFaceDown();
			animatedMagicCard.SetStarsTrail(CardStarsTrail.STARS_TRAIL_DISABLED);
			animatedMagicCard.ignoreArrangeCardForMagicCard = false;
			if (board != null)
			{
				board.pileModelToViewModel[magicCardInitialPile].ArrangeCardViews();
			}
		}		
	}

	private void MagicButtonSpinAndGlow()
	{		
		if (disabledMagicBtn)
		{
			return;
		}
		// Restarts every DOTween animation and path among the children, then the animations named
		// MAGIC_SPIN_GLOW.
		DOTweenAnimation[] allDOTweenAnimations = gameObject.GetComponentsInChildren<DOTweenAnimation>();
		foreach(var anim in allDOTweenAnimations){
			anim.DORestart(true);    
		}
		DOTweenPath[] allDOTweenPaths = gameObject.GetComponentsInChildren<DOTweenPath>();
		foreach(var path in allDOTweenPaths){
			path.GetTween().Restart(true);
		}
		AnimationHelper.StartAllAnimationsInChildren(gameObject, "MAGIC_SPIN_GLOW");
	}

	private void MagicButtonSparkle()
	{
		if (disabledMagicBtn)
		{
			return;
		}
		if (animatedBeingBehindSparkles == null)
		{
			Logger.Error("animatedBeingBehindSparkles are null!");
			return;
		}
		foreach (ParticleSystem sparkle in animatedBeingBehindSparkles)
		{
			if (sparkle != null)
			{
				sparkle.Play();
			}
		}		
	}

	private void StopMagicSparkleAnim ()
	{
		CancelInvoke(nameof(MagicButtonSparkle));
		if (animatedBeingBehindSparkles == null)
		{
			Logger.Error("animatedBeingBehindSparkles are null!");
			return;
		}
		foreach (ParticleSystem sparkle in animatedBeingBehindSparkles)
		{
			if (sparkle != null)
			{
				var emissionModule = sparkle.emission;
				emissionModule.enabled = false;
				sparkle.Stop();
			}
		}
	
	}

	private void RemoveListeners()
	{
		boardViewModel.getModel().myBus.RemoveAllListeners(this);
		EventBus.Instance.RemoveAllListeners(this);
		boardViewModel = null;
		canPressButton = false;
	}


	protected void AtWhichCardWillMoveWithMagic( BoardChannel.WhichCardWillMoveWithMagic e)
	{
		CardViewModel magicCardView = boardViewModel.cardModelToViewModel[e.cardToMoveWithMagic];
		// The reveal is deferred: this closure travels in CardMovedByMagic and runs only when the
		// star tween completes.
		UnityAction CardsRevealed = delegate
		{
			AnimateMagicCardReveal(e);
		};
		boardViewModel.getModel().myBus.Publish(new BoardChannel.CardMovedByMagic(magicCardView, CardsRevealed));
	}

	protected void AnimateMagicCardReveal(BoardChannel.WhichCardWillMoveWithMagic e)
	{
		// Returns when the game stopped before the star landed.
		if (boardViewModel == null)
		{
			return;
		}
		CardViewModel magicCardView = boardViewModel.cardModelToViewModel[e.cardToMoveWithMagic];
        // Translate the magic card of 1 card height amount
		float cardHeight = magicCardView.gameObject.GetComponent<RectTransform>().sizeDelta.y;
		e.cardToMoveWithMagic.ignoreArrangeCardForMagicCard = true;
		e.cardToMoveWithMagic.IsInteractable = true;
		this.cardRevealAnimation = magicCardView.transform.DOLocalMoveY(magicCardView.transform.localPosition.y + cardHeight, MAGIC_CARD_VERTICAL_TRANSLATION_FROM_PILE_DURATION); 
		cardRevealAnimation.OnComplete(delegate {
                if (boardViewModel != null)
                {
                    Vector3 magicCardPos = magicCardView.transform.position;
                    // Places the reserved moving pile at the lifted card, so the animated move
                    // starts from where the card now shows.
                    boardViewModel.pileModelToViewModel[reservedMovingPile].transform.position = magicCardPos;
                    this.animatedMagicCard = e.cardToMoveWithMagic;
					this.animationOngoing = true;
					this.magicCardInitialPile = e.fromPile;
                    //increase particle effect max emission.
					e.cardToMoveWithMagic.SetStarsTrail(CardStarsTrail.STARS_TRAIL_ENABLED);
					e.cardToMoveWithMagic.TurnFaceUp(false);
					e.cardToMoveWithMagic.IsInteractable = true;
					this.magicCardAnimationCoroutine = MHModel.mono.StartCoroutine(UseMagicWithAnimation(e.cardToMoveWithMagic, e.fromPile, e.cardsuit));
                }
            });
	}

	protected IEnumerator UseMagicWithAnimation(Card card, CardPileModel fromPile, CardSuit suit)
	{
		// wait the preparation for the animation to end
		yield return new WaitForSeconds(0.4f);
		// A stop during the wait leaves boardViewModel null, and the card is then not moved.
		if (boardViewModel == null)
		{
			yield break;
		}
		SolitaireBoardModel boardModel = boardViewModel.getModel();
		// determine the destination pile
		CardPileModel destinationPile = null;
		// Uses the same rule as the non-animated path: the foundation if the rules allow it,
		// otherwise the discard pile.
		if (boardModel.cardRules.CanAddCards(card, boardModel.pileFoundations[suit]))
		{
			destinationPile = boardModel.pileFoundations[suit];
		} 
		else 
		{
			destinationPile = boardModel.pileDiscard;
		}
		// Runs when the move ends: it clears the arrange flag and trail, flips the card down on
		// failure, and ends animationOngoing so stop-game no longer restores it.
		BoardChannel.AtFinish callback = delegate(bool wasSuccess)
		{
			card.ignoreArrangeCardForMagicCard = false;
			card.SetStarsTrail(CardStarsTrail.STARS_TRAIL_DISABLED);
			if (wasSuccess)
			{
			} 
			else 
			{
				card.TurnFaceDown();
			}
			animationOngoing = false;
		};
		if (boardModel.moveWithAnimations)
		{
			BoardChannel.MoveCardsFromPileToPileWithAnimation moveCardsFromPileToPileWithAnimation = new BoardChannel.MoveCardsFromPileToPileWithAnimation(card, fromPile, destinationPile, BoardChannel.MoveCardSource.MAGIC, callback, false);
			moveCardsFromPileToPileWithAnimation.useReservedMovingPile = reservedMovingPile;
			boardModel.myBus.Publish(moveCardsFromPileToPileWithAnimation);
		} 
		else 
		{
			throw new UnityException("Not implemented.");
		}
		// Cleared once the move is published, so AtBeforeStopGame does not stop a finished
		// coroutine.
		magicCardAnimationCoroutine = null;
	}
}

using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Events;
using HintPowerUp;
using AlraVex;

/// <summary>
/// When the player has done nothing on the board for idleSeconds, the hint for the next card move
/// plays by itself (not tracked as a use of the hint); a touch, a move or a hint starts the wait
/// again. It waits while the game is paused.
/// </summary>
public class AutoHint : MHBehaviour
{
	public float idleSeconds = 20f;

	private IEventBus boardBus;
	private HintStrategy hintStrategy;
	private float idleSince;
	private bool paused;

	public void SetBoardViewModel(SolitaireBoardKlondikeVM boardViewModel)
	{
		boardBus = boardViewModel.getModel().myBus;
		hintStrategy = new HintStrategy(boardViewModel.getModel());
		idleSince = Time.time;
		boardBus.AddListener<BoardChannel.TouchCard>(this, e => idleSince = Time.time);
		boardBus.AddListener<BoardChannel.AfterCardsReachedDestination>(this, e => idleSince = Time.time);
		boardBus.AddListener<BoardChannel.DeckReset>(this, e => idleSince = Time.time);
		boardBus.AddListener<BoardChannel.HintAnimationRequestEvent>(this, e => idleSince = Time.time);
		EventBus.Instance.AddListener<GameChannel.PauseGame>(this, e => paused = true);
		EventBus.Instance.AddListener<GameChannel.ResumeGame>(this, e => { paused = false; idleSince = Time.time; });
		EventBus.Instance.AddListener<GameChannel.BeforeStopGame>(this, AtBeforeStopGame);
	}

	private void Update()
	{
		if (boardBus == null || paused || Time.time - idleSince < idleSeconds)
		{
			return;
		}
		idleSince = Time.time;
		Hint hint = hintStrategy.getAvailableCardMove();
		if (hint != null)
		{
			boardBus.Publish(new BoardChannel.HintAnimationRequestEvent(hint, false));
		}
	}

	private void AtBeforeStopGame(GameChannel.BeforeStopGame e)
	{
		boardBus.RemoveAllListeners(this);
		EventBus.Instance.RemoveAllListeners(this);
		boardBus = null;
	}
}

using UnityEngine;
using Jalbelio.Events;
using static Jalbelio.Events.StickyChannel;
using UnityEngine.EventSystems;

/// <summary>
/// Shown when the board bus raises EnableNewGameButton. A click marks the game stuck once, then
/// detaches.
/// </summary>
public class NewGameButton : Jalbelio.Base.MHBehaviour, IPointerClickHandler, IPoolRelease
{
	private AlraVex.SolitaireBoardModel board;
	protected ThrottleCallback eventTrigger;

	/// <summary>
	/// this is required to clear the event listeners
	/// </summary>
	/// <param name="board"></param>
	public void AttachToBoard(AlraVex.SolitaireBoardModel board)
	{
		this.board = board;

		// add listeners
		AddListeners();

		// add event trigger to throttle clicks
		eventTrigger = new ThrottleCallback(ThrottleClick, "NewGameButton");

		// turn off visual for now, it will be turned on with the event channel when needed
		gameObject.SetActive(false);
	}

	protected void ThrottleClick()
	{
		// Must run before RemoveListeners, which sets board to null.
		board.player.gameData.SetStuck(true);

		// remove all the listeners so on game stop it doesn't try to call us
		RemoveListeners();

		// deactivate itself
		if (this != null)
		{
			gameObject.SetActive(false);
		}
	}

	public void OnPointerClick(PointerEventData e)
	{
		// record the click to be safe and maybe trigger a change
		if (eventTrigger != null)
		{
			eventTrigger.Trigger();
		}
	}

	private void AddListeners()
	{
		board.myBus.AddListener<BoardChannel.EnableNewGameButton>(this, (BoardChannel.EnableNewGameButton e) =>
		{
			gameObject.SetActive(true);
		});

		EventBus.Instance.AddListener<GameChannel.BeforeStopGame>(this, (GameChannel.BeforeStopGame e) =>
		{
			gameObject.SetActive(false);

			// remove listeners, so the unity uses this object later doesn't get an error
			RemoveListeners();
		});
	}

	private void RemoveListeners()
	{
		// Uses Unity's destroyed-object comparison. board may already be null from an earlier
		// call, so repeated calls just skip this part.
		if (this != null && board != null && board.myBus != null)
		{
			board.myBus.RemoveAllListeners(this);
		}

		if (this != null)
		{
			EventBus.Instance.RemoveAllListeners(this);
		}

		// clear references
		board = null;
		eventTrigger = null;
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}

	// -- POOLING --
	public void ReleaseObject()
	{
		// Detached before going back to the pool, so a reused instance needs AttachToBoard again.
		RemoveListeners();

		PoolManager.ReleaseObject(gameObject);
	}
}

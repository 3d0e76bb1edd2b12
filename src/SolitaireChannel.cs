using UnityEngine;
using Jalbelio.Events;
using AlraVex;

/// <summary>
/// Events on a board's own bus that bind the game screen's parts to the board's views, and start
/// the deal.
/// </summary>
public class SolitaireChannel : GameEvent
{
	/// <summary>
	/// A part of the game screen: view is its root, holding the named anchors the piles go on.
	/// </summary>
	public class AttachedView : SolitaireChannel
	{
		public GameObject view { get; private set; }

		public AttachedView(GameObject view)
		{
			this.view = view;
		}
	}

	public class AttachedFoundation : AttachedView
	{
		public AttachedFoundation(GameObject view) : base(view) {}
	}

	public class AttachedTableau : AttachedView
	{
		public AttachedTableau(GameObject view) : base(view) {}
	}

	public class AttachedDrawAndDiscard : AttachedView
	{
		public AttachedDrawAndDiscard(GameObject view) : base(view) {}
	}

	public class AttachedMovingLayer : AttachedView
	{
		public AttachedMovingLayer(GameObject view) : base(view) {}
	}

	public class AttachedAvatarToPlayer : AttachedView
	{
		public AttachedAvatarToPlayer(GameObject view) : base(view) {}
	}

	/// <summary>
	/// The text object of that name shows the player's name.
	/// </summary>
	public class AttachedNameViewToPlayer : SolitaireChannel
	{
		public string textViewName { get; private set; }
		public Player player { get; private set; }

		public AttachedNameViewToPlayer(string textViewName, Player player)
		{
			this.textViewName = textViewName;
			this.player = player;
		}
	}

	/// <summary>
	/// The text object of that name shows the board's score.
	/// </summary>
	public class AttachedScoreViewToPlayer : SolitaireChannel
	{
		public string textViewName { get; private set; }
		public SolitaireBoardModel board { get; private set; }

		public AttachedScoreViewToPlayer(string textViewName, SolitaireBoardModel board)
		{
			this.textViewName = textViewName;
			this.board = board;
		}
	}

	public class AttachedScoreAnimations : SolitaireChannel
	{
		public GameObject prefabInstance { get; private set; }

		public AttachedScoreAnimations(GameObject prefabInstance)
		{
			this.prefabInstance = prefabInstance;
		}
	}

	/// <summary>
	/// The power-up button of kind T (a GameBoardInsertable part) is bound to the board.
	/// </summary>
	public class ConnectPowerUpToBoardBus<T> : SolitaireChannel where T : GameBoardInsertable
	{
		public GameObject prefabInstance { get; private set; }

		public ConnectPowerUpToBoardBus(GameObject prefabInstance)
		{
			this.prefabInstance = prefabInstance;
		}
	}

	public class StartDeal : SolitaireChannel {}
}

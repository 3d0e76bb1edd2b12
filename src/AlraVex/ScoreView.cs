using UnityEngine.UI;
using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// Shows a board's score in its Text, from the board's score updates until the game stops.
	/// </summary>
	public class ScoreView : MHBehaviour
	{
		private IEventBus boardBus;

		public void AttachToBoardBus(SolitaireBoardModel board)
		{
			boardBus = board.myBus;
			GetComponent<Text>().text = board.player.gameData.score.ToString();
			boardBus.AddListener<BoardChannel.ScoreUpdateEvent>(this, e => GetComponent<Text>().text = e.score.ToString());
			EventBus.Instance.AddListener<GameChannel.StopGame>(this, AtStopGame);
		}

		private void AtStopGame(GameChannel.StopGame e)
		{
			boardBus.RemoveAllListeners(this);
			EventBus.Instance.RemoveAllListeners(this);
		}
	}
}

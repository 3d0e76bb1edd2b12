/*
 * Floats a "+points" label up from the card that just scored on the local board, using one reused
 * Text. Each positive score update restarts its rise and fade. ReleaseObject unhooks the board
 * listener before the object goes back to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// Over the local board: each point won rises as "+1" from the card that scored and fades out.
	/// It is pooled.
	/// </summary>
	public class ScoringAnimationsViewModel : MHBehaviour, IPoolRelease
	{
		private const float RISE = 80f;
		private const float DURATION = 0.8f;

		public Text pointsText;

		private SolitaireBoardKlondikeVM boardViewModel;

		public void AttachToBoardBus(SolitaireBoardKlondikeVM boardViewModel)
		{
			this.boardViewModel = boardViewModel;
			pointsText.gameObject.SetActive(false);
			boardViewModel.getModel().myBus.AddListener<BoardChannel.ScoreUpdateEvent>(this, AtScoreUpdate);
		}

		private void AtScoreUpdate(BoardChannel.ScoreUpdateEvent e)
		{
			CardViewModel cardView;
			// Losses, scores without a card and cards with no view on this board show nothing.
			if (!e.isPositive() || e.card == null || !boardViewModel.cardModelToViewModel.TryGetValue(e.card, out cardView))
			{
				return;
			}
			// Killing the running tweens first lets a new score restart the label at its card
			// instead of competing with the previous rise and fade.
			pointsText.DOKill();
			pointsText.transform.DOKill();
			pointsText.text = "+" + e.points;
			pointsText.color = Color.white;
			pointsText.gameObject.SetActive(true);
			pointsText.transform.position = cardView.transform.position;
			pointsText.transform.DOLocalMoveY(pointsText.transform.localPosition.y + RISE, DURATION);
			pointsText.DOFade(0f, DURATION).OnComplete(() => pointsText.gameObject.SetActive(false));
		}

		public void ReleaseObject()
		{
			// The board listener is removed before pooling, so a reused object does not react to
			// the old board's scores.
			boardViewModel.getModel().myBus.RemoveAllListeners(this);
			pointsText.DOKill();
			pointsText.transform.DOKill();
			PoolManager.ReleaseObject(gameObject);
		}
	}
}

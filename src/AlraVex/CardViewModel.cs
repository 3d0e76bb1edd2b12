using UnityEngine;
using DG.Tweening;
using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// The view of one card. While enabled it shows each frame what its card model says: the face
	/// or the back, the highlight and the stars trail. Card views are pooled.
	/// </summary>
	public class CardViewModel : MHBehaviour, IPoolRelease
	{
		// The part that tilts and shakes, inside the card's root.
		public GameObject container;
		public GameObject face;
		public GameObject back;
		public GameObject highlight;
		public ParticleSystem starsTrail;

		protected Card card;

		/// <summary>
		/// A pooled view may come back disabled from serving as a hint's clone.
		/// </summary>
		public void AttachModel(Card card)
		{
			this.card = card;
			enabled = true;
			gameObject.name = card.ToString();
			SetInteractibility(true);
			ShowModel();
		}

		public Card GetCard()
		{
			return card;
		}

		/// <summary>
		/// A card view that is not interactable takes no taps or drags.
		/// </summary>
		public void SetInteractibility(bool interactable)
		{
			CardViewInput input = GetComponent<CardViewInput>();
			if (input != null)
			{
				input.enabled = interactable;
			}
		}

		/// <summary>
		/// The card leaves its pile: a tween still running on it from an earlier move stops, and a
		/// hint's highlight goes out.
		/// </summary>
		public void AtMoveCardsFromPileToPileStart(BoardChannel.MoveCardsFromPileToPileStart e)
		{
			transform.DOKill();
			card.SetHighlight(CardHighlight.NOT_HIGHLIGHTED);
		}

		private void Update()
		{
			if (card != null)
			{
				ShowModel();
			}
		}

		private void ShowModel()
		{
			face.SetActive(card.IsFaceUp());
			back.SetActive(card.IsFaceDown());
			highlight.SetActive(card.highlight == CardHighlight.HIGHLIGHTED);
			bool trail = card.starsTrail == CardStarsTrail.STARS_TRAIL_ENABLED;
			if (trail != starsTrail.isPlaying)
			{
				if (trail)
					starsTrail.Play();
				else
					starsTrail.Stop();
			}
		}

		public void ReleaseObject()
		{
			transform.DOKill();
			container.transform.DOKill();
			card = null;
			PoolManager.ReleaseObject(gameObject);
		}
	}
}

/*
 * Runs the 3D 4-kings animation. The coroutine detaches the camera and the scale container and
 * moves them to fixed world poses. It builds the quad meshes and spawns one pooled card for each
 * suit and value at that suit's foundation. Cards found in the chosen animation data tween into
 * place, each starting 0.1 s after the one before. The container then spins, shrinks to zero and
 * calls Finished. Release returns cards to the pool, destroys meshes and puts the camera and
 * container back under this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Jalbelio.MHResources;
using Jalbelio.Events;
using AlraVex;

namespace Jalbelio.CardAnimations
{
	public class Card3DAnimationPlayer : CardAnimationPlayer
	{
		public Card3DAnimationObject[] fourKings3DAnimations;

		public Transform scaleContainer;

		private Vector3 global3dCameraPosition = new Vector3(138f, 194, -393f);
		private Vector3 cardScale = new Vector3(47f, 47f, 47f);
		private Vector3 finishedObjectPosition = new Vector3(138f, 138f, 150f);
		private Vector3 finishedObjectRotation = new Vector3 (340f, 0f, 0f);

		private float animationDuration = 1f;

		private Dictionary<string, Mesh> meshes;

		private Dictionary<CardSuit, Vector3> foundationPositions;

		private List<Card3D> cards;

		public Camera cameraToUse;

		public Card3DMeshBuilder card3DMeshBuilder;

		/// <summary>
		/// Static list shared by all players.
		/// </summary>
		protected static List<int> randomIndexList = new List<int>();

		public override int AnimationCount()
		{
			if(fourKings3DAnimations == null)
			{
				return 0;
			}

			return fourKings3DAnimations.Length;
		}

		public override void Play()
		{
			StartCoroutine(PlayCoroutine());
		}

		public override void Play(int index)
		{
			StartCoroutine(PlayCoroutine(index));
		}

		private IEnumerator PlayCoroutine(int index = -1)
		{
			// Waits a frame before any setup work.
			yield return true;

			animationTweens = new List<Tween>();

			//default is random animation
			if(index == -1)
			{
				// When no animations exist, this yields 0, which the empty check below catches.
				index = UnityEngine.Random.Range(0, AnimationCount());
			}

			if(fourKings3DAnimations == null || fourKings3DAnimations.Length == 0)
			{
				Finished();
				yield break;
			}

			if(index < -1 || index >= fourKings3DAnimations.Length)
			{
				Finished();
				yield break;
			}

			// Unparents the camera and container so the fixed world positions below apply
			// regardless of the modal's layout.
			cameraToUse.transform.SetParent(null);
			cameraToUse.transform.position = global3dCameraPosition;
			cameraToUse.enabled = true;

			scaleContainer.SetParent(null);
			scaleContainer.position = finishedObjectPosition;
			scaleContainer.localScale = cardScale;
			scaleContainer.localEulerAngles = finishedObjectRotation;

			GenerateMeshes();

			// Frame breaks spread mesh building and card spawning across separate frames.
			yield return true;

			GenerateCards();

			yield return true;

			float delay = 0f;
			for(int i = 0; i < cards.Count; i++)
			{
				CardData cardData = fourKings3DAnimations[index].GetCardData(cards[i].suit, cards[i].value);
				if(cardData != null)
				{
					// Cards with no data in this animation stay at their foundation and add no
					// delay.
					AnimateCard(cards[i], cardData, animationDuration, delay);

					delay += 0.1f;
				}
			}

			// With 52 animated cards, the last starts at 5.1 s and ends at 6.1 s; the spin starts
			// at 5.2 + 1 + 0.5 = 6.7 s.
			delay += animationDuration + 0.5f;

			FinalAnimation(delay);
		}

		protected override void Release()
		{
			if(cards != null)
			{
				for(int i = 0; i < cards.Count; i++)
				{
					// Clears mesh references before the meshes are destroyed, so pooled cards hold
					// no destroyed meshes.
					cards[i].back.GetComponent<MeshFilter>().mesh = null;
					cards[i].front.GetComponent<MeshFilter>().mesh = null;
					cards[i].name = "Card3D Recycled";
					PoolManager.ReleaseObject(cards[i].gameObject);
				}

				cards.Clear();

				cards = null;
			}

			ReleaseMeshes();

			cameraToUse.transform.SetParent(transform);
			cameraToUse.enabled = false;

			scaleContainer.SetParent(transform);

			EventBus.Instance.RemoveAllListeners(this);

			animationTweens.Clear();
		}

		private void ReleaseMeshes()
		{
			if(meshes == null || meshes.Count == 0)
			{
				return;
			}

			foreach(KeyValuePair<string, Mesh> meshPair in meshes)
			{
				// The meshes were created at runtime by GenerateMeshes, so they are destroyed here
				// and not just dropped.
				Destroy(meshPair.Value);
			}

			meshes.Clear();

			meshes = null;
		}

		public override void Stop()
		{
			throw new UnityException("Card2DAnimationPlayer Stop Not implemented!");
		}

		private void FinishDelayed()
		{
			StartCoroutine(FinishDelayedRoutine());
		}

		private IEnumerator FinishDelayedRoutine()
		{
			yield return new WaitForSeconds(0.5f);

			Finished();
		}

		private void GenerateMeshes()
		{
			meshes = new Dictionary<string, Mesh>();

			meshes.Clear();

			foreach(KeyValuePair<string, Vector4> meshData in card3DMeshBuilder.meshData)
			{
				// Each Vector4 packs the quad size in x and y, with z and w as the two further
				// builder arguments.
				meshes.Add(meshData.Key, card3DMeshBuilder.GenerateQuadMesh(meshData.Key, new Vector2(meshData.Value.x, meshData.Value.y), meshData.Value.z, meshData.Value.w));
			}
		}

		private Mesh GetMeshForCard(CardSuit suit, CardValue value)
		{
			return meshes[card3DMeshBuilder.GetMeshNameForCard(suit, value)];
		}

		private void GetFoundationPositions()
		{
			SolitaireBoardViewModel boardView = null;
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<Game>>(this, (StickyChannel.ProviderRequestAsync<Game> ev) => {
				boardView = ev.instance.userSolitaireBoardViewModel;
			});

			// If the provider has not filled boardView when this check runs, the board is found by
			// its scene object name.
			if(boardView == null)
			{
				boardView = GameObject.Find("SolitaireBoardUser").GetComponent<SolitaireBoardViewModel>();

				if(boardView == null)
				{
					Logger.Info("SolitaireBoardViewModel is null!");
					return;
				}
			}

			Dictionary<CardSuit, CardPileViewModel> foundations = boardView.pileFoundationsView;

			if(foundations == null)
			{
				return;
			}

			foundationPositions = new Dictionary<CardSuit, Vector3>();
			foreach(KeyValuePair<CardSuit, CardPileViewModel> foundation in foundations)
			{
				RectTransform rectTransform = foundation.Value.GetComponent<RectTransform>();
				// World position of each foundation's pivot; cards start there.
				Vector3 rectTransformPos = rectTransform.TransformPoint(Vector3.zero);
				foundationPositions.Add(foundation.Key, rectTransformPos);

				foreach(CardViewModel card in foundation.Value.GetAllCardViews())
				{
					// Hides the 2D cards on the foundations so only the 3D copies are visible.
					card.gameObject.SetActive(false);
				}
			}
		}

		private void GenerateCards()
		{
			// Cards left over from an earlier run are kept and not spawned again.
			if(cards != null && cards.Count > 0)
			{
				return;
			}

			GetFoundationPositions();

			cards = new List<Card3D>();

			System.Array cardSuits = System.Enum.GetValues(typeof(CardSuit));
			System.Array cardValues = System.Enum.GetValues(typeof(CardValue));
			for(int i = 0; i < cardSuits.Length; i++)
			{
				// Casts the loop indices to the enums, so suits and values must be numbered from
				// zero upward.
				for(int j = cardValues.Length - 1; j >= 0; j--)
				{
					GameObject cardObject = PoolManager.SpawnObject(ResourceLoader.LoadPrefab("4kingsAnimation",  "3DCard"));
					Card3D card = cardObject.GetComponent<Card3D>();
					card.suit = (CardSuit)i;
					card.value = (CardValue)j;

					cardObject.transform.SetParent(null);
					cardObject.transform.localScale = cardScale;
					// Higher values sit nearer the foundation; with N values, the last value gets
					// an offset of 0.7 and value 0 gets N × 0.7.
					cardObject.transform.position = foundationPositions[card.suit] + new Vector3(0, 0, (cardValues.Length - j) * 0.7f);

					card.back.GetComponent<MeshFilter>().mesh = meshes["backcover"];
					card.front.GetComponent<MeshFilter>().mesh = GetMeshForCard((CardSuit)i, (CardValue)j);

					card.ApplyNumberMesh(meshes[CardDebug.CardValueText[(CardValue)j]]);
					card.numberValue.transform.localScale = card3DMeshBuilder.cardNumberRelativeSize;

					cardObject.name = card.value.ToString() + " " + card.suit.ToString();

					cards.Add(card);
				}
			}
		}

		private void AnimateCard(Card3D card, CardData cardData, float duration, float delay)
		{
			if(card == null || cardData == null)
			{
				return;
			}

			// Keeps the world pose when reparenting, so the local tweens start from where the card
			// lies on the foundation.
			card.transform.SetParent(scaleContainer, true);

			animationTweens.Add(card.transform
			                    .DOLocalMove(cardData.GetPosition(), duration)
			                    .SetDelay(delay));

			animationTweens.Add(card.transform
			                    .DOLocalRotate(cardData.GetRotation(), duration, RotateMode.Fast)
			                    .SetDelay(delay));
			
			animationTweens.Add(card.transform
			                    .DOScale(cardData.GetScale(), duration)
			                    .SetDelay(delay));
		}

		private void FinalAnimation(float delay)
		{
			Sequence seq = DOTween.Sequence();
			seq.AppendInterval(delay);
			// Spins the container 360° around its local y axis over 3 s, then shrinks it to
			// nothing in 0.3 s.
			seq.Append(scaleContainer.DORotate(new Vector3(0f,360f,0f),3f, RotateMode.LocalAxisAdd).SetRelative(true));
			seq.Append(scaleContainer.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InQuad));
			// End
			seq.AppendCallback(Finished);
			seq.Play();
		}
	}
}

/*
 * Moves this object under a shop modal while a shop of one of the listed types is open, then puts
 * it back. Both regular shop modals and convert-during-round modals trigger the move. On open, the
 * object saves its parent, scale, world rotation and local position. On close, it restores them
 * and raises the matching UnityEvent.
 */
using UnityEngine.Events;
using Jalbelio.Events;
using Jalbelio.Base;

namespace AlraVex
{
	public class MoveMyselfInShop : MHBehaviour
	{
		public DRADAFEN.ShopType[] shopTypes;
		public bool moveBackToOriginalLocalPosition;

		/// <summary>
		/// These values are captured only in ShopOpened, so a close restores whatever the most
		/// recent matching open stored.
		/// </summary>
		protected UnityEngine.Transform originalParent;
		protected UnityEngine.Vector3 originalScale;
		protected UnityEngine.Quaternion originalRotation;
		protected UnityEngine.Vector3 originalLocalPosition;

		public UnityEvent OnMoveToShop = new UnityEvent();
		public UnityEvent OnMoveBack = new UnityEvent();

		// Use this for initialization
		private void Start()
		{
			base.Start();

			// AddListeners
			EventBus.Instance.AddListener<ShopChannel.ShopModalOpened>(this, (ShopChannel.ShopModalOpened ev) =>
			{
				ShopOpened(ev.shopModel.GetShopType(), ev.modalParent);
			});

			EventBus.Instance.AddListener<ShopChannel.ShopModalFinished>(this, (ShopChannel.ShopModalFinished ev) =>
			{
				ShopClosed(ev.shopModel.GetShopType());
			});

			EventBus.Instance.AddListener<ShopChannel.ConvertDuringRoundOpened>(this, (ShopChannel.ConvertDuringRoundOpened ev) =>
			{
				ShopOpened(ev.shopModel.GetShopType(), ev.modalParent);
			});

			EventBus.Instance.AddListener<ShopChannel.ConvertDuringRoundFinished>(this, (ShopChannel.ConvertDuringRoundFinished ev) =>
			{
				ShopClosed(ev.shopModel.GetShopType());
			});
		}

		protected void ShopClosed(DRADAFEN.ShopType shopType)
		{
			if (IsAValidShopType(shopType))
			{
				this.Log("MoveMyselfInShop ", gameObject.name + " move back");
				transform.SetParent(originalParent);
				transform.localScale = originalScale;
				// Rotation is saved and restored as a world rotation, while scale is saved and
				// restored as a local scale.
				transform.rotation = originalRotation;
				if (moveBackToOriginalLocalPosition)
					transform.localPosition = originalLocalPosition;

				OnMoveBack.Invoke();
			}
		}

		protected void ShopOpened(DRADAFEN.ShopType shopType, UnityEngine.Transform modalParent)
		{
			if (IsAValidShopType(shopType))
			{
				if (gameObject == null)
					UnityEngine.Debug.LogError("MoveMyselfInShop me GO is null");
				if (modalParent.gameObject == null)
					UnityEngine.Debug.LogError("MoveMyselfInShop e.modalParent GO is null");

				this.Log("MoveMyselfInShop ", gameObject.name + " move to " + modalParent.gameObject.name);
				// keep values
				originalParent = transform.parent;
				// The local position is always saved, but it is applied on close only when
				// moveBackToOriginalLocalPosition is set.
				originalScale = transform.localScale;
				originalRotation = transform.rotation;
				originalLocalPosition = transform.localPosition;

				// set parent
				transform.SetParent(modalParent);

				OnMoveToShop.Invoke();
			}
		}

		protected bool IsAValidShopType(DRADAFEN.ShopType shopType)
		{
			// This is a linear scan; an empty shopTypes array matches no shop, so the object never
			// moves.
			for (int i = 0; i < shopTypes.Length; i++)
			{
				if (shopTypes[i] == shopType)
				{
					return true;
				}
			}

			return false;
		}

		private void OnDestroy()
		{
			eventBus.RemoveAllListeners(this);
		}
	}
}

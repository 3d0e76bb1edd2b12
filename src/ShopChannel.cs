/*
 * Event types for the shop, published and received through the event bus. ShopEvent subclasses
 * carry the ShopModel involved, set only by their own constructors since the setter is protected.
 * The opened events may also carry the modal's parent transform, and the finished events whether
 * the user purchased. The generic currency events are typed by a Currency and carry a close-modal
 * flag or the screen position of a received pack.
 */
using Jalbelio.Currencies;
using Jalbelio.Events;
using DRADAFEN;
using AlraVex;
using UnityEngine;

public class ShopChannel : GameEvent {

	public string channelName = "ShopChannel";

	public class ShopEvent : ShopChannel
	{
		public ShopModel shopModel { get; protected set; }
	}

	public class ShopModalOpened : ShopEvent {
        public Transform modalParent;

        /// <summary>
        /// Leaves modalParent null; NarrowLossShopModal uses the two-argument form with its parent
        /// transform.
        /// </summary>
        public ShopModalOpened(ShopModel shopModel)
		{
			this.shopModel = shopModel;
		}

        public ShopModalOpened(ShopModel shopModel, Transform parent)
        {
            this.shopModel = shopModel;
            this.modalParent = parent;
        }
    }

    public class ConvertDuringRoundOpened : ShopEvent
    {
        public Transform modalParent;

        public ConvertDuringRoundOpened(ShopModel shopModel)
        {
            this.shopModel = shopModel;
        }

        public ConvertDuringRoundOpened(ShopModel shopModel, Transform parent)
        {
            this.shopModel = shopModel;
            this.modalParent = parent;
        }
    }

    public class ShopModalFinished : ShopEvent {
        public bool userPurchased;

        public ShopModalFinished(ShopModel shopModel, bool userPurchased)
		{
			this.shopModel = shopModel;
            this.userPurchased = userPurchased;
        }
	}

    public class ConvertDuringRoundFinished : ShopEvent
    {
        public bool userPurchased;

        public ConvertDuringRoundFinished(ShopModel shopModel, bool userPurchased)
        {
            this.shopModel = shopModel;
            this.userPurchased = userPurchased;
        }
    }

	public class CurrencyAnimationFinished<T> : ShopChannel where T : Currency
    {
        /// <summary>
        /// Defaults to true, so the parameterless constructor asks for the modal to close.
        /// </summary>
        public bool closeModal = true;

        public CurrencyAnimationFinished() {}

        public CurrencyAnimationFinished(bool closeModal)
        {
            this.closeModal = closeModal;
        }
    }

    public class ShopHelpBubbleOpened : ShopEvent {

		public ShopHelpBubbleOpened(ShopModel shopModel)
		{
			this.shopModel = shopModel;
		}
	}

	public class CurrencyPackReceived<T> : ShopChannel where T : Currency
	{
        public bool withDailyFree;
        public bool fromConversion;

        /// <summary>
        /// Read-only outside the class and set by every constructor.
        /// </summary>
        public Vector3 packPosition
	    {
	        get;
	        private set;
	    }

        /// <summary>
        /// withDailyFree and fromConversion stay false unless one of the longer constructors sets
        /// them.
        /// </summary>
        public CurrencyPackReceived(Vector3 position)
        {
            this.packPosition = position;
        }

        public CurrencyPackReceived(Vector3 position, bool withDF)
        {
            this.packPosition = position;
            this.withDailyFree = withDF;
        }

        public CurrencyPackReceived(Vector3 position, bool withDF, bool fromConversion)
        {
            this.packPosition = position;
            this.withDailyFree = withDF;
            this.fromConversion = fromConversion;
        }
    }
}

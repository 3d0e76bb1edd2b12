/*
 * Base for shop packages: during construction each subclass's ParseSku fills priceSku and the
 * products list from the SKU. Consume passes the purchase result to every product, then on success
 * updates the user's paying status from the package price. Tags, target user, offer type and shop
 * types are stored as given and exposed through getters.
 */
using System;
using Jalbelio.Base;
using Jalbelio.Currencies;
using Jalbelio.Events;
using AlraVex;
using UnityEngine;
using System.Collections.Generic;
using static Jalbelio.Events.StickyChannel;
using System.Linq;
using Random = UnityEngine.Random;

namespace DRADAFEN
{
	public abstract class CurrencyPackage : MHModel
	{
		public enum TagType { BestValue, MostPopular, Smallest }
		
		protected string sku;
		protected float priceSku;
		protected List<IAPProduct> products;
		protected List<TagType> tags;
		protected PayingStatus targetUser = PayingStatus.nonPayer;
		protected OfferType offerType = OfferType.none;
		protected List<ShopType> shopTypeList = new List<ShopType>() { ShopType.defaultShop };

		/// <summary>
		/// Shared by all packages and filled the first time any package's UpdatePlayerStatus
		/// receives a UserManager from the provider event.
		/// </summary>
		protected static UserManager userManager;

		protected bool isFree;
		/// <summary>
		/// True unless a subclass clears it; the daily-free and rewarded-ad packages do.
		/// </summary>
		protected bool isStorePackage = true;

		public abstract void ParseSku();

		public CurrencyPackage(string sku, PayingStatus target, OfferType type, List<ShopType> list,
            bool isFree = false, IEnumerable<TagType> tags = null)
		{
			this.sku = sku;
			targetUser = target;
			offerType = type;
			shopTypeList = list;
			this.isFree = isFree;

			// A null tags argument leaves tags null, and HasTag and AddTag both handle that case.
			if (tags != null)
				this.tags = new List<TagType>(tags);

			// This virtual call runs before the subclass constructor body, so fields the subclass
			// sets there, such as currencyType, are not yet assigned while ParseSku runs.
			ParseSku();

            // A SKU containing "free" may end up with no products. Any other SKU must yield at
            // least one product, or construction throws.
            if (!sku.Contains("free"))
            {
                if (products == null || products.Count == 0)
                {
                    throw new UnityException("Package but contains no products." + sku);
                }
            }
		}

		public string name { get; set; }
		public float price { get; set; }
		public string displayPrice { get; set; }
		public string currencyCode { get; set; }
		public CurrencyName currencyType { get; protected set; }

		public string GetSku()
		{
			return sku;
		}

		public float GetPriceSku()
		{
			return priceSku;
		}

		public List<IAPProduct> GetProducts()
		{
			return products;
		}

		public IAPProduct GetFirstProduct()
		{
			if (products == null || products.Count == 0)
			{
				return null;
			}
			
			return products[0];
		}

		/// <summary>
		/// Compares exact runtime types, so a subclass of T is not returned, and the first match
		/// wins.
		/// </summary>
		public T GetProduct<T>() where T : IAPProduct
		{
			if (products == null || products.Count == 0)
			{
				return null;
			}
			foreach (IAPProduct p in products)
			{
				if (p.GetType() == typeof(T))
				{
					return p as T;
				}
			}
			return null;
		}

		public PayingStatus GetTargetUser()
		{
			return targetUser;
		}

		public OfferType GetOfferType()
		{
			return offerType;
		}
		
		public List<ShopType> GetShopType()
		{
			return shopTypeList;
		}

		public bool HasTag(TagType tag)
		{
			return tags != null && tags.Contains(tag);
		}

		public void AddTag(TagType tag)
		{
			if (tags == null)
				tags = new List<TagType>();

			if (!tags.Contains(tag))
				tags.Add(tag);
		}

		public List<TagType> GetTags()
		{
			return tags;
		}

		public bool IsFree()
		{
			return isFree;
		}

		public bool IsStorePackage()
		{
			return isStorePackage;
		}
		
		public virtual void Consume(PurchaseResult purchaseResult)
		{
			foreach (IAPProduct p in products)
			{
				p.Consume(purchaseResult);
			}
			if (purchaseResult == PurchaseResult.success)
			{
				UpdatePlayerStatus();
			}
		}

		public void CheckAndUpdatePlayerStatus(PurchaseResult purchaseResult)
		{
			if (purchaseResult == PurchaseResult.success)
			{
				UpdatePlayerStatus();
			}
		}
		
		public virtual bool IsValid()
		{
			return true;
		}

		public override string ToString()
		{
			return string.Format("[CurrencyPackage: sku={0}]", sku);
		}

		public virtual bool HasAnyProductValidForDolphinUpgrade()
		{
			// priceSku is the SKU's price token, so 9.99 stays below the threshold and 10 or more
			// qualifies. Packages that never parse a price keep 0.
			return GetPriceSku () >= 10;
		}
		
		protected void UpdatePlayerStatus()
		{
			// Same pattern as in CoinProduct: the listener has to fire inside AddListener for the
			// null check below to pass.
			if (userManager == null)
			{
				EventBus.Instance.AddListener<ProviderRequestAsync<UserManager>> (this,(ev) => 
				{
                    userManager = ev.instance;
				}
				);
			}
			if (userManager == null)
			{
				Debug.LogError ("UpdatePlayerStatus but dont have UserManager");
				return;
			}
            // A nonPayer buying a 19.99 coin package first becomes regular in CoinProduct.Consume,
            // then becomes dolphin here; a 4.99 package leaves them regular. Dolphin is never
            // lowered.
            if (userManager.GetLocalDataPayingStatus() == PayingStatus.dolphin)
            {
                return;
            }

            if (HasAnyProductValidForDolphinUpgrade())
            {
				userManager.UserPayingStatus = PayingStatus.dolphin;
            }
            else if (userManager.GetLocalDataPayingStatus() != PayingStatus.regular)
            {
                userManager.UserPayingStatus = PayingStatus.regular;
            }
		}
	} 
}

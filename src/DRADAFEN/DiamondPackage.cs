/*
 * Builds a diamond shop package from an underscore-separated SKU. ParseSku, run from the base
 * constructor, takes the price from token 2 and lets DiamondProduct build the single diamond
 * product from token 0.
 */
using System;
using Jalbelio.Base;
using Jalbelio.Currencies;
using Jalbelio.Currencies.Rewards;
using Jalbelio.Events;
using AlraVex;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace DRADAFEN
{
	public class DiamondPackage : CurrencyPackage
	{
		public const int SKU_INDEX_PRICE = 2;
		public const char SKU_SEPARATOR = '_';

        public DiamondPackage(string sku, PayingStatus target, OfferType type, List<ShopType> list
            , bool isFree = false, IEnumerable<TagType> tags = null)
            : base(sku, target, type, list, isFree, tags)
		{
			// Set after ParseSku, which the base constructor has already run.
			currencyType = CurrencyName.Diamonds;
		}

		public override void ParseSku()
		{
			if (string.IsNullOrEmpty(sku))
			{
				return;
			}
			// "80_x_9.99" gives priceSku 9.99 and an 80-diamond product. A non-numeric token 2
			// throws out of the constructor.
			string[] tokens = sku.Split(SKU_SEPARATOR);
			int i = 0;
			foreach(string token in tokens)
			{
				switch(i)
				{
					case SKU_INDEX_PRICE:
						priceSku = float.Parse(token, CultureInfo.InvariantCulture);
						break;
				}
				i++;
			}

			products = new List<IAPProduct>();
			DiamondProduct diamondProduct = null;
			if (DiamondProduct.TryParse(sku, tokens, out diamondProduct))
			{
				products.Add(diamondProduct);
			}
		}
	}
}

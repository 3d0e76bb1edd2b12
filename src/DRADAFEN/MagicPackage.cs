/*
 * Builds a magic shop package from an underscore-separated SKU. ParseSku, run from the base
 * constructor, reads the price from token 2 and can yield up to two products: magic from token 0
 * and extra in-game time from token 4.
 */
using System;
using Jalbelio.Currencies;
using Jalbelio.Currencies.Rewards;
using Jalbelio.Events;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace DRADAFEN
{
	public class MagicPackage : CurrencyPackage
	{
		public const int SKU_INDEX_PRICE = 2;
		public const char SKU_SEPARATOR = '_';

		public MagicPackage(string sku, PayingStatus target, OfferType type, List<ShopType> list
            , bool isFree = false, IEnumerable<TagType> tags = null) 
            : base(sku, target, type, list, isFree, tags)
		{
			currencyType = CurrencyName.Magic;
		}

		public override void ParseSku()
		{
			if (string.IsNullOrEmpty(sku))
			{
				return;
			}
			// "100_x_2.99_y_30" gives priceSku 2.99, 100 magic and 30 of in-game time;
			// "100_x_2.99" gives only the magic product.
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
			MagicProduct magicProduct = null;
			if (MagicProduct.TryParse(sku, tokens, out magicProduct))
			{
				products.Add(magicProduct);
			}
			InGameTimeProduct inGameTimeProduct = null;
            if (InGameTimeProduct.TryParse(sku, tokens, out inGameTimeProduct))
			{
                products.Add(inGameTimeProduct);
			}
		}

	}
}

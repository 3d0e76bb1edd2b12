/*
 * Builds a coin shop package from an underscore-separated SKU. The base constructor calls
 * ParseSku, which reads the price from token 2 and lets CoinProduct build the single coin product
 * from the same tokens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Jalbelio.Currencies;
using Jalbelio.Currencies.Rewards;
using Jalbelio.Events;
using UnityEngine;

namespace DRADAFEN
{
	public class CoinPackage : CurrencyPackage
	{
		public const int SKU_INDEX_PRICE = 2;
		public const char SKU_SEPARATOR = '_';

		public CoinPackage(string sku, PayingStatus target, OfferType type, List<ShopType> list, 
            bool isFree = false, IEnumerable<TagType> tags = null) 
            : base(sku, target, type, list, isFree, tags)
		{
			// Runs after the base constructor has already called ParseSku.
			currencyType = CurrencyName.Coins;
		}

		public override void ParseSku()
		{
			if (string.IsNullOrEmpty(sku))
			{
				return;
			}
			// For a SKU such as "500_x_4.99", the tokens are ["500","x","4.99"], giving priceSku
			// 4.99. With fewer than three tokens priceSku stays 0, and a non-numeric token 2 makes
			// float.Parse throw out of the constructor.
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
			CoinProduct coinProduct = null;
			if (CoinProduct.TryParse(sku, tokens, out coinProduct))
			{
				products.Add(coinProduct);
			}
		}

	}
}

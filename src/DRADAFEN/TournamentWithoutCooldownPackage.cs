/*
 * A package whose single product comes from TournamentWithoutCooldownProduct. ParseSku splits the
 * SKU on '_' and adds that product only if it parses from the tokens.
 */
using System;
using Jalbelio.Currencies;
using Jalbelio.Currencies.Rewards;
using Jalbelio.Events;
using UnityEngine;
using System.Collections.Generic;

namespace DRADAFEN
{
	public class TournamentWithoutCooldownPackage : CurrencyPackage
	{
        public const int SKU_INDEX_QUANTITY = 0;
        public const char SKU_SEPARATOR = '_';

		public TournamentWithoutCooldownPackage(string sku, PayingStatus target, OfferType type, List<ShopType> list,
			bool isFree = false, IEnumerable<TagType> tags = null)
			: base(sku, target, type, list, isFree, tags)
		{
			currencyType = CurrencyName.TournamentWithoutCooldown;
		}
        
		public override void ParseSku()
		{
			if (string.IsNullOrEmpty(sku))
			{
				return;
			}
			// No price token is read, so priceSku stays 0. A successful purchase can therefore
			// raise a user to regular but never to dolphin.
			string[] tokens = sku.Split(SKU_SEPARATOR);
            
			products = new List<IAPProduct>();
            TournamentWithoutCooldownProduct tournamentProduct = null;
            if (TournamentWithoutCooldownProduct.TryParse(sku, tokens, out tournamentProduct))
			{
                products.Add(tournamentProduct);
			}
		}

	}
}

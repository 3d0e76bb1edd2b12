using System;
using UnityEngine;
using Jalbelio.Currencies;
using Jalbelio.Currencies.Rewards;
using Jalbelio.Events;

namespace Jalbelio.Coins
{
	/// <summary>
	/// Keeps the coins balance, starting from CoinsMHModule's install quantity.
	/// </summary>
	public class CoinManager : CurrencyManager<Currency.Coins>
	{
		public const string coinsQuantityKey = "ppKeyCoinsQuantity";

		private FreeCoinsCooldown cooldown;

		public CoinManager() : base(coinsQuantityKey, CurrencyName.Coins, GetMHModule<CoinsMHModule>().install_quantity.AsInt)
		{
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<CoinManager>(this));
		}

		/// <summary>
		/// Made on first request, only while the daily free coins are active; null otherwise.
		/// </summary>
		public FreeCoinsCooldown GetDailyCooldown()
		{
			try
			{
				if (cooldown == null && GetMHModule<CoinsMHModule>().IsFreeDailyActive())
				{
					cooldown = new FreeCoinsCooldown();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return cooldown;
		}
	}
}

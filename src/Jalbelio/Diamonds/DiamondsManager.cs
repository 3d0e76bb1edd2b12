using System;
using UnityEngine;
using Jalbelio.Currencies;
using Jalbelio.Currencies.Rewards;
using Jalbelio.Events;

namespace Jalbelio.Diamonds
{
	/// <summary>
	/// Keeps the diamonds balance, starting from DiamondsMHModule's install quantity.
	/// </summary>
	public class DiamondsManager : CurrencyManager<Currency.Diamonds>
	{
		public const string diamondsQuantityKey = "ppKeyDiamondsQuantity";

		private FreeDiamondsCooldown cooldown;

		public DiamondsManager() : base(diamondsQuantityKey, CurrencyName.Diamonds, GetMHModule<DiamondsMHModule>().install_quantity.AsInt)
		{
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<DiamondsManager>(this));
		}

		/// <summary>
		/// Made on first request, only while the daily free diamonds are active; null otherwise.
		/// </summary>
		public FreeDiamondsCooldown GetDailyCooldown()
		{
			try
			{
				if (cooldown == null && GetMHModule<DiamondsMHModule>().IsFreeDailyActive())
				{
					cooldown = new FreeDiamondsCooldown();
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

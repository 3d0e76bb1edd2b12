using Jalbelio.Currencies;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// Keeps the tournament passes: each starts a tournament without waiting out its cooldown.
	/// </summary>
	public class TournamentWithoutCooldownManager : CurrencyManager<Currency.TournamentWithoutCooldown>
	{
		public const string passesQuantityKey = "ppKeyTournamentWithoutCooldownQuantity";

		public TournamentWithoutCooldownManager() : base(passesQuantityKey, CurrencyName.TournamentWithoutCooldown, 0)
		{
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<TournamentWithoutCooldownManager>(this));
		}

		public int GetAvailableFreeTournaments()
		{
			return GetAvailable();
		}

		public bool CheckAvailableFreeTournaments()
		{
			return GetAvailable() > 0;
		}
	}
}

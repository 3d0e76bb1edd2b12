/*
 * In debug builds only, it adds debug menu entries that clear the magic balance, add 10 magic and,
 * when the daily free is active, reset its cooldown. The cooldown entry uses the MagicManager
 * instance delivered by the provider event.
 */
using UnityEngine;
using Jalbelio.Currencies;
using static Jalbelio.Currencies.CurrenciesChannel;
using Jalbelio.Events;
using static Jalbelio.Events.DebugChannel;
using static Jalbelio.Events.StickyChannel;

public class DebugMagic : Jalbelio.Base.MHBehaviour
{
	private AlraVex.MagicManager magicManager;

	// Use this for initialization
	private void Start()
	{
		if (!Debug.isDebugBuild)
			return;

		base.Start();

		EventBus.Instance.AddListener<ProviderRequestAsync<AlraVex.MagicManager>>(this, (ProviderRequestAsync<AlraVex.MagicManager> ev) =>
		{
			magicManager = ev.instance;
		});

		AddDebug();
	}

	protected void AddDebug()
	{
		eventBus.Publish(new AddDebugFunction
		{
			name = "Magic/Clear magic",
			function = () =>
			{
				// The large negative amount empties any balance, because the manager clamps the
				// result at zero.
				eventBus.Publish(new UpdateCurrencyQuantity<Currency.Magic>(-10000000, CurrencyUpdateSource.Debug));
			}
		});

		eventBus.Publish(new AddDebugFunction
		{
			name = "Magic/Magic +10",
			function = () =>
			{
				eventBus.Publish(new UpdateCurrencyQuantity<Currency.Magic>(+10, CurrencyUpdateSource.Debug));
			}
		});

		// add the clear if we can claim it
		if (Jalbelio.Base.MHBehaviour.GetMHModule<MagicMHModule>().IsFreeDailyActive())
		{
			eventBus.Publish(new AddDebugFunction
			{
				name = "Magic/Clear DailyFree CD",
				function = () =>
				{
					// Passes 90000 to the cooldown's SetLastClaim; it needs the manager from the
					// provider event to already be set.
					magicManager.GetDailyCooldown().SetLastClaim(90000);
				}
			});
		}
	}
}

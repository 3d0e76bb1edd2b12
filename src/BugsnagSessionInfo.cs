/*
 * Keeps the "session" tab of Bugsnag reports in step with player state. On Start it adds the
 * session ID and registers listeners. Each handler then overwrites one key in that tab with the
 * newest value from its event: Facebook id, paying status, magic currency quantity, AI level or
 * lifetime in days. As a result, reports show the latest known values.
 */
using UnityEngine;
using Jalbelio.Currencies;
using Jalbelio.Events;
using UnityEngine.UI;

public class BugsnagSessionInfo : MonoBehaviour {

	// Use this for initialization
	void Start () {
		AddMhCrossPromoListeners();
		Bugsnag.AddToTab ("session", "MHSessionID", MHSessionID.Get ());
	}

	// Update is called once per frame
	void Update () {
	
	}

	private void AddMhCrossPromoListeners()
	{
		EventBus.Instance.AddListener<PlayerPropertiesChannel.FacebookIdPropertyUpdate>(
			this, AtFacebookIdUpdate);
		EventBus.Instance.AddListener<PlayerPropertiesChannel.PayingStatusPropertyUpdate>(
			this, AtPayingStatusUpdate);
		EventBus.Instance.AddListener<CurrenciesChannel.CurrencyQuantityHasBeenUpdated<Currency.Magic>>(
			this, AtMagicQuantityUpdate);
		EventBus.Instance.AddListener<PlayerPropertiesChannel.AiLevelPropertyUpdate>(
			this, AtAiLevelUpdate);
        EventBus.Instance.AddListener<PlayerPropertiesChannel.UserLifetimePropertyUpdate>(
        this, AtLifetimeReset);

    }

	private void AtFacebookIdUpdate(PlayerPropertiesChannel.FacebookIdPropertyUpdate ev)
	{
		// A null id is stored as the text "null", because calling ToString on it is not possible.
		Bugsnag.AddToTab ("session", "fb_id", ev.facebookId == null ? "null" : ev.facebookId.ToString ());
	}

	private void AtPayingStatusUpdate(PlayerPropertiesChannel.PayingStatusPropertyUpdate ev)
	{
		Bugsnag.AddToTab ("session", "paying", ev.newValue.ToString());
	}

	private void AtMagicQuantityUpdate(CurrenciesChannel.CurrencyQuantityHasBeenUpdated<Currency.Magic> ev)
	{
		Bugsnag.AddToTab ("session", "magic", ev.newValue.ToString());
	}

	private void AtAiLevelUpdate(PlayerPropertiesChannel.AiLevelPropertyUpdate ev)
	{
		Bugsnag.AddToTab ("session", "ai_level", ev.aiLevel.ToString());
	}

    private void AtLifetimeReset(PlayerPropertiesChannel.UserLifetimePropertyUpdate ev)
    {
        Bugsnag.AddToTab("session", "lifetime", ev.lifetimeDays.ToString());
    }
}

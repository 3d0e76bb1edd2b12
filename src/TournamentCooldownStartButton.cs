/*
 * Button that lets the player skip the tournament cooldown. `Start` obtains the
 * `TournamentManager` through a provider request and fills the cost label. A click goes through a
 * throttle into `SkipCooldown`, which tries a no-cooldown reset, then a free tournament, then
 * payment with the primary currency. Each successful path resets the cooldown and publishes
 * `CooldownFinished`, which the lose modal uses to close; subclasses change the price by
 * overriding `CostInfo` and `StartTournamentWithPrimaryCurrency`.
 */
using System.Collections.Generic;
using AlraVex;
using Jalbelio.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalbelio.Base;
using Currencies = Jalbelio.Currencies;

public class TournamentCooldownStartButton : MHBehaviour, IPointerClickHandler {
    protected ThrottleCallback eventTrigger;
    protected TournamentManager tm;
    public Text costText;

    /// <summary>
    /// The provider listener is registered before `CostInfo` runs, and `SkipCooldown` throws if no
    /// manager has been delivered by click time.
    /// </summary>
    void Start() {
        base.Start();
        EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, delegate(StickyChannel.ProviderRequestAsync<BaseTournamentManager> ev) {
            tm = ev.instance as TournamentManager;
        });
        CostInfo();
    }

    #region IPointerClickHandler implementation

    public void OnPointerClick( PointerEventData data ) {
        // The throttle is created on the first click and reused, so repeated taps all pass through
        // one `ThrottleCallback`.
        if( eventTrigger == null ) {
            eventTrigger = new ThrottleCallback(SkipCooldown, "TournamentCooldownStartButton");
        }
        eventTrigger.Trigger();
    }

    #endregion

    protected void SkipCooldown() {
        if(tm == null){
            throw new UnityException("TournamentCooldownStartButton has no tournamentManager");
        }
        // With no seconds left nothing is charged; the cooldown is still reset and
        // `CooldownFinished` published.
        if(tm.GetCooldownSecondsRemained() == 0){
            tm.ResetCooldown();
            EventBus.Instance.Publish<TournamentChannel.CooldownFinished>(new TournamentChannel.CooldownFinished());
            return;
        }
        // A primary-currency purchase is tried only when this returns false.
        if(!StartTournamentWithTournamentWithoutCooldown()){
            StartTournamentWithPrimaryCurrency();
        }
        return;
    }

    protected virtual void CostInfo(){
        costText.text = Language.Get("COSTS_TEXT", new Dictionary<string, string>{
                    {"quantity", "1"}
                });
    }
    
    protected virtual void StartTournamentWithPrimaryCurrency(){
        EventBus.Instance.Publish<TournamentChannel.TournamentOriginChanged>(new TournamentChannel.TournamentOriginChanged(TournamentStartOrigin.TournamentCooldown));
        // The magic check carries no quantity; on success exactly 1 magic is deducted with source
        // `ClearCooldown`.
        EventBus.Instance.Publish<Currencies.CurrenciesChannel.CheckAvailableCurrency<Currencies.Currency.Magic>>(new Currencies.CurrenciesChannel.CheckAvailableCurrency<Currencies.Currency.Magic>(delegate(bool gotMagic) {
            if(gotMagic){
                tm.ResetCooldown();
                EventBus.Instance.Publish<Currencies.CurrenciesChannel.UpdateCurrencyQuantity<Currencies.Currency.Magic>>(new Currencies.CurrenciesChannel.UpdateCurrencyQuantity<Currencies.Currency.Magic>(-1, Currencies.CurrencyUpdateSource.ClearCooldown));
                EventBus.Instance.Publish<TournamentChannel.CooldownFinished>(new TournamentChannel.CooldownFinished());
            }
        }));
    }
    
    protected bool StartTournamentWithTournamentWithoutCooldown(){
        // `canStart` is read right after `Publish` returns, so this returns true only when the
        // check's callback ran and succeeded before then.
        bool canStart = false;
        EventBus.Instance.Publish<Currencies.CurrenciesChannel.CheckAvailableCurrency<Currencies.Currency.TournamentWithoutCooldown>>(new Currencies.CurrenciesChannel.CheckAvailableCurrency<Currencies.Currency.TournamentWithoutCooldown>(delegate(bool gotFreeTournaments) {
            if(gotFreeTournaments){
                tm.ResetCooldown();
                // Here the origin is set only after the free-tournament check succeeds, unlike the
                // primary-currency path.
                EventBus.Instance.Publish<TournamentChannel.TournamentOriginChanged>(new TournamentChannel.TournamentOriginChanged(TournamentStartOrigin.TournamentWithoutCooldown));
                EventBus.Instance.Publish<Currencies.CurrenciesChannel.UpdateCurrencyQuantity<Currencies.Currency.TournamentWithoutCooldown>>(new Currencies.CurrenciesChannel.UpdateCurrencyQuantity<Currencies.Currency.TournamentWithoutCooldown>(-1, Currencies.CurrencyUpdateSource.ClearCooldown));
                EventBus.Instance.Publish<TournamentChannel.CooldownFinished>(new TournamentChannel.CooldownFinished());
                canStart = true;
            }
        }));
        return canStart;
    }
}

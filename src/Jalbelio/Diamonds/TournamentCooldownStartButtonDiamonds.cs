/*
 * Replaces the base cooldown-skip button's price with diamonds. The displayed cost and the amount
 * that is checked and then deducted both come from `DiamondsMHModule.cooldownQuantity`. Click
 * handling, throttling and the free-tournament attempt stay in `TournamentCooldownStartButton`,
 * which calls these overrides.
 */
using System.Collections.Generic;
using UnityEngine;
using AlraVex;
using Jalbelio.Events;
using UnityEngine.UI;
using Jalbelio.Base;

namespace Jalbelio.Diamonds
{
    public class TournamentCooldownStartButtonDiamonds : TournamentCooldownStartButton
    {

        DiamondsMHModule diamondsModule;

        protected override void CostInfo()
        {
            // The module is cached in this field, and `StartTournamentWithPrimaryCurrency` reads
            // it from here, so `CostInfo` must have run before a purchase is attempted.
            diamondsModule = MHBehaviour.GetMHModule<DiamondsMHModule>();
            costText.text = Language.Get ("COSTS_TEXT", new Dictionary<string, string>{
                {"quantity", diamondsModule.cooldownQuantity.AsString}
            });
        }

        protected override void StartTournamentWithPrimaryCurrency()
        {
            // The origin is announced before the balance check, so it is published even when the
            // player lacks enough diamonds.
            EventBus.Instance.Publish<TournamentChannel.TournamentOriginChanged>(new TournamentChannel.TournamentOriginChanged(TournamentStartOrigin.TournamentCooldown));
            // The required amount is passed with the check, unlike the base magic check, which
            // carries no quantity.
            EventBus.Instance.Publish<Currencies.CurrenciesChannel.CheckAvailableCurrency<Currencies.Currency.Diamonds>>(new Currencies.CurrenciesChannel.CheckAvailableCurrency<Currencies.Currency.Diamonds>(diamondsModule.cooldownQuantity.AsInt,delegate(bool gotEnoughDiamonds) {
                if(gotEnoughDiamonds){
                    tm.ResetCooldown();
                    // The same `cooldownQuantity` that was checked is subtracted as a negative
                    // update, so with a quantity of 5 the balance drops by 5.
                    EventBus.Instance.Publish<Currencies.CurrenciesChannel.UpdateCurrencyQuantity<Currencies.Currency.Diamonds>>(new Currencies.CurrenciesChannel.UpdateCurrencyQuantity<Currencies.Currency.Diamonds>(-diamondsModule.cooldownQuantity.AsInt, Currencies.CurrencyUpdateSource.ClearCooldown));
                    EventBus.Instance.Publish<TournamentChannel.CooldownFinished>(new TournamentChannel.CooldownFinished());
                }
            }));
        }
    }
}

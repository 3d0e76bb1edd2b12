/*
 * Navigation node for the practice game. It picks up the tournament manager and FTUE storage
 * through sticky provider requests on the global bus, and decides in IsValid whether practice
 * should be entered. Attach opens the game modal and start screen, and the round-end handler
 * routes to the next screen.
 */
using UnityEngine;
using Jalbelio.Navigation;
using Jalbelio.Events;
using Jalbelio.Framework.FTUE;
using Jalbelio.MHResources;
using Jalbelio.Currencies;
using AlraVex;



namespace Jalbelio.Navigation
{
    /// <summary>
    /// Practice game node.
    /// </summary>
    public class PracticeGameNode : Node
    {
        TournamentManager tm;
        FtueStorageDefaultMobile sm;

        public PracticeGameNode()
        {
            // Both references arrive asynchronously when the providers answer, and stay null until
            // then. tm uses as, so a different manager type leaves it null; sm uses a direct cast,
            // which throws for any other IFtueStorage.
            Jalbelio.Events.EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, (ev) => { tm = ev.instance as TournamentManager; });
            Jalbelio.Events.EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<IFtueStorage>>(this, (ev) => { sm = (FtueStorageDefaultMobile)ev.instance; });  
        }

        public override bool IsValid(object args)
        {
            // The node is valid only while the "main" FTUE flow is unfinished. In that case, if a
            // tournament manager is present, the check itself starts the practice match, resets
            // the cooldown and records step 2 for "main".
            bool visited = false;
            if (sm == null) {
                Debug.LogError ("PracticeGameNode is missing StatsManager");
            } else {
                visited = !sm.HasFinished ("main");
            }
            if (visited && tm != null) {
                tm.StartPracticeMatch ();
                tm.ResetCooldown();
                sm.SetStepFor(2, "main");
            }
            return visited;
        }

        public override void Attach(MHScreen screen, object args)
        {
            destroyModalImmediatelyAtDetach = true;
            ignoreExitTransition = true;
            // The round-end listener goes on the node's own eventBus. The start screen and the
            // round start are published on the global bus.
            eventBus.AddListener<NavigationChannelTournament.TournamentRoundEnd>(this, AtPracticeRoundEnd);
            AttachModalWithCallback(new FeatureSkinElementSlugs("GameModal", "GameModal", null), screen);
            Jalbelio.Events.EventBus.Instance.Publish(new NavigationChannel.Open(new AlraVex.MHNavigationChannel.GameStartMetaScreen()));

            Jalbelio.Events.EventBus.Instance.Publish(new NavigationChannelTournament.TournamentRoundStart());
        }

        public override void Deattach(MHScreen screen, object args)
        {
            // Clears this node's global-bus subscriptions, including the two provider listeners
            // from the constructor.
            Jalbelio.Events.EventBus.Instance.RemoveAllListeners(this);
        }
        public override void Resume(object args)
        {
            Jalbelio.Events.EventBus.Instance.Publish(new GameChannel.GameModalResumed());
        }

        public void AtPracticeRoundEnd(NavigationChannelTournament.TournamentRoundEnd e)
        {
            // Listeners are dropped first, so a round end is handled once. A Draw publishes
            // Continue to a new practice screen and, since it is not a Forfeit, then also takes
            // the else branch. A Forfeit only resets the navigation stack.
            eventBus.RemoveAllListeners(this);

            // If it's a Draw then the match begins again.
            if (e.gameResult.GetResult () == ResultType.Draw) {
                eventBus.Publish (new NavigationChannel.Continue (new AlraVex.MHNavigationChannel.PracticeGameScreen ()));
            } 

            // We restart in case the user forfeits the game. 
            if (e.gameResult.GetResult () == ResultType.Forfeit) {
                EventBus.Instance.Publish (new NavigationChannel.ResetStack ());
            } else {
                eventBus.Publish (new NavigationChannel.Open (new AlraVex.MHNavigationChannel.GameEndMetaScreen (), e.gameResult));
                eventBus.Publish (new NavigationChannel.Close (screen));
                eventBus.Publish (new CurrenciesChannel.CheckAvailableCurrency<Currency.Magic> ());
            }
        }

        public override string GetFeatureSlug()
        {
            return "practice_game";
        }
    }
}

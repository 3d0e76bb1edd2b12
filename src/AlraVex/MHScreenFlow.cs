/*
 * Defines the navigation layout. A table maps each meta-screen type name to the screens it
 * contains, in order, and a setup step publishes a RegisterNode event on the bus for each screen
 * name it pairs with a node. The constructor fills the table once, and GetScreens hands out that
 * same table. Setup is the only member that touches the bus. Both sides use Type.Name strings as
 * keys, so a table entry and a registration refer to the same screen only when their simple type
 * names match exactly.
 */
using Jalbelio.Events;
using Jalbelio.Navigation;
using static Jalbelio.Events.StickyChannel;
using System.Collections.Generic;
using static AlraVex.MHNavigationChannel;
using CrossPromo;

namespace AlraVex
{
    public class MHScreenFlow : IScreenFlow
    {
        /// <summary>
        /// Keyed by the simple type name of a meta screen; each array lists screen instances in the
        /// order written. An array entry can itself be a key: TournamentMetaScreen sits in the
        /// ApplicationStartMetaScreen list and also has its own three-screen list, and
        /// MainMenuMetaScreen does the same inside the TournamentBeforeMetaScreen list. The
        /// instances are built once here and live as long as this flow object.
        /// </summary>
        private Dictionary<string, MHScreen[]> screenFlow;

        public MHScreenFlow()
        {
            // A collection initializer calls Add for each pair, so a repeated key throws
            // ArgumentException when the flow is constructed. Keys come from Type.Name without the
            // namespace, so two screen types with the same simple name in different namespaces
            // would collide the same way. NarrowLossShopScreen and DebugModalScreen are keyed by
            // their own type and each list one instance of that same type, as a Modal and a Popup.
            screenFlow = new Dictionary<string, MHScreen[]>() {
                { typeof(ApplicationStartMetaScreen).Name, new MHScreen[] {
                    new SplashScreenLoaderScreen(),
                    new TournamentBeforeMetaScreen(),
                    new TournamentMetaScreen()
                }},
                { typeof(TournamentBeforeMetaScreen).Name, new MHScreen[] {
                    new XPromoInterstitialScreen(Jalbelio.Navigation.Manager.ScreenType.Modal, new XPromoArgs(){placementZone=MHxPromo.PlacementZone.INTERSTITIAL_BEFORE_NAGGING, fromFlow = true}),
                    new NaggingScreen(Jalbelio.Navigation.Manager.ScreenType.Modal),
                    new LeaderboardRewardScreen(Jalbelio.Navigation.Manager.ScreenType.Modal),
                    new MainMenuMetaScreen(),
                    new QuestsScreen(Manager.ScreenType.Modal),
                    new FTUEScreen(Manager.ScreenType.Modal),
                    new PracticeGameScreen(Manager.ScreenType.Screen),
                    new LeaderboardLoseScreen(Manager.ScreenType.Modal),
                }},
                { typeof(AfterWinTournamentMetaScreen).Name, new MHScreen[] {
                    new RateUsScreen(Manager.ScreenType.Modal),
                    new TournamentMetaScreen(),
                }},
                { typeof(AfterLoseTournamentMetaScreen).Name, new MHScreen[] {
                    new LeaderboardLoseScreen(Manager.ScreenType.Modal),
                    new TournamentMetaScreen(),
                }},
                { typeof(TournamentMetaScreen).Name, new MHScreen[] {
                    new TournamentStartScreen(Jalbelio.Navigation.Manager.ScreenType.Modal),
                    new TournamentTreeScreen(Jalbelio.Navigation.Manager.ScreenType.Modal),
                    new TournamentRoundScreen(Jalbelio.Navigation.Manager.ScreenType.Screen),
                }},
                { typeof(TournamentAfterMetaScreen).Name, new MHScreen[] {
                    new TournamentTreeScreen(Jalbelio.Navigation.Manager.ScreenType.Modal),
                    new TournamentWinScreen(Jalbelio.Navigation.Manager.ScreenType.Modal),
                }},
                { typeof(TournamentWinMetaScreen).Name, new MHScreen[] {
                    new TournamentTreeEndTransitionScreen(Manager.ScreenType.Modal),
                    new TournamentWinTransitionScreen(Manager.ScreenType.Modal),
                    new LeaderboardWinScreen(Manager.ScreenType.Modal),
                }},
                { typeof(TournamentLoseMetaScreen).Name, new MHScreen[] {
                    new LeaderboardLoseScreen(Manager.ScreenType.Modal),
                }},
                { typeof(MagicShopMetaScreen).Name, new MHScreen[] {
                    new MagicShopScreen(Manager.ScreenType.Modal),
                }},
                { typeof(GameStartMetaScreen).Name, new MHScreen[] {
                    new GameStartScreen(Manager.ScreenType.Modal),
                }},
                { typeof(NarrowLossShopScreen).Name, new MHScreen[] {
                    new NarrowLossShopScreen(Manager.ScreenType.Modal),
                }},
                { typeof(GameEndMetaScreen).Name, new MHScreen[] {
                    new FourKingsAnimationScreen(Manager.ScreenType.Modal),
                    new GameResultsScreen(Manager.ScreenType.Modal),
                    new AfterPracticeScreen(Manager.ScreenType.Modal),
                }},
                { typeof(TournamentNoTreeMetaScreen).Name, new MHScreen[] {
                    new TournamentRoundScreen(Manager.ScreenType.Screen),
                }},
 				{ typeof(MainMenuMetaScreen).Name, new MHScreen[] {
                    new MainMenuScreen(Manager.ScreenType.Screen)
                }},
                { typeof(DebugModalScreen).Name, new MHScreen[] {
                    new DebugModalScreen(Jalbelio.Navigation.Manager.ScreenType.Popup)
                }},
            };
        }

        /// <summary>
        /// Publishes one RegisterNode per screen name, in the order written. Each call constructs
        /// new node instances, so a second call publishes a second, distinct set.
        /// </summary>
        public void Setup(Manager nav, IEventBus bus)
        {
            bus.Publish<RegisterNode>(new RegisterNode(typeof(ApplicationRoot).Name, new ApplicationRootNode()));
            // From here through AfterLoseTournamentMetaScreen, each meta-screen name is published
            // with a null node. The one exception is TournamentNoTreeMetaScreen, which gets a
            // TournamentMetaScreenNode.
            bus.Publish<RegisterNode>(new RegisterNode(typeof(ApplicationStartMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentBeforeMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentAfterMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentWinMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentLoseMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(MagicShopMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(GameStartMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(GameEndMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentNoTreeMetaScreen).Name, new TournamentMetaScreenNode()));
			bus.Publish<RegisterNode>(new RegisterNode(typeof(MainMenuMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(AfterWinTournamentMetaScreen).Name, null));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(AfterLoseTournamentMetaScreen).Name, null));

            // From here on, each concrete screen name is paired with a newly created node, and
            // several names share a node type.
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentRoundScreen).Name, new GameNode()));
			bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentTreeScreen).Name, new TournamentTreeNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentStartScreen).Name, new TournamentStartScreenNode()));
			// Both tree screens use TournamentTreeNode, but this one passes true to the
			// constructor, as FTUEScreenAfterFTUE does with FTUENode.
			bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentTreeEndTransitionScreen).Name, new TournamentTreeNode(true)));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentWinTransitionScreen).Name, new TournamentWinTransitionNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(LeaderboardWinScreen).Name, new LeaderboardWinNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentWinScreen).Name, new TournamentWinNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(LeaderboardLoseScreen).Name, new LeaderboardLoseNode()));
            // TournamentCooldownScreen uses the LeaderboardLoseNode type, as a separate instance
            // from the one registered for LeaderboardLoseScreen.
            bus.Publish<RegisterNode>(new RegisterNode(typeof(TournamentCooldownScreen).Name, new LeaderboardLoseNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(MagicShopScreen).Name, new MagicShopNode()));
            // NarrowLossShopScreen is also a key in the screen table, so the same name is both a
            // flow entry and a node registration.
            bus.Publish<RegisterNode>(new RegisterNode(typeof(NarrowLossShopScreen).Name, new NarrowLossShopNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(GameStartScreen).Name, new GameStartNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(GameResultsScreen).Name, new GameResultsNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(MainMenuScreen).Name, new MainMenuNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(NaggingScreen).Name, new NaggingScreenNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(LeaderboardRewardScreen).Name, new LeaderboardRewardNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(RateUsScreen).Name, new RateUsNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(FTUEScreen).Name, new FTUENode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(FTUEScreenAfterFTUE).Name, new FTUENode(true)));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(PracticeGameScreen).Name, new PracticeGameNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(AfterPracticeScreen).Name, new AfterPracticeNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(SplashScreenLoaderScreen).Name, new SplashScreenLoaderNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(FourKingsAnimationScreen).Name, new FourKingsAnimationNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(QuestsScreen).Name, new QuestsNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(DebugModalScreen).Name, new DebugModalNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(QuitScreen).Name, new QuitScreenNode()));
			bus.Publish<RegisterNode>(new RegisterNode(typeof(QuitMenuScreen).Name, new QuitMenuNode()));
            bus.Publish<RegisterNode>(new RegisterNode(typeof(ConvertDuringRoundScreen).Name, new ConvertDuringRoundNode()));
            // The builds without a tree end their games on their own results: the single-player
            // end-game popup, the tower's leaderboard.
            if (MHModuleBundle.GetModule<SinglePlayerTournamentManagerMHModule>() != null) bus.Publish<RegisterNode>(new RegisterNode(typeof(GameResultsScreen).Name, new MenuNavNode()));
            // This check is independent of the single-player one above. With both modules present,
            // two extra registrations for GameResultsScreen follow the GameResultsNode one, with
            // the tower node published last. With neither module, only GameResultsNode is
            // published for that name.
            if (MHModuleBundle.GetModule<TowerTournamentManagerMHModule>() != null) bus.Publish<RegisterNode>(new RegisterNode(typeof(GameResultsScreen).Name, new TowerLeaderboardNode()));
        }

        public Dictionary<string, MHScreen[]> GetScreens()
        {
            // Returns the field itself rather than a copy, so any change a caller makes to the
            // dictionary or its arrays is seen by every later caller.
            return screenFlow;
        }
    }
}

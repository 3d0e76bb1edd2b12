/*
 * Scene entry point that sets up the navigation Manager and then opens a first screen, chosen by
 * an enum that a config value can override. Start runs Setup before ExecuteNav, so the manager is
 * prepared before the first Open event is published.
 */
using UnityEngine;

using AlraVex;
using static AlraVex.MHNavigationChannel;
using Jalbelio.Base;
using Jalbelio.Events;

namespace Jalbelio.Navigation
{
    public class ManagerStarter : MHBehaviour
    {
		[SerializeField]
		public MainScreen screenToStart;

		void Start ()
		{
			base.Start();
			Manager manager = Manager.Instance;
			manager.Setup ();
            ExecuteNav();
		}

        void ExecuteNav() {
            // A value of -1 keeps the screen set in the inspector; any other number is cast to
            // MainScreen. A number with no matching case leaves the switch without publishing
            // anything, so no screen opens.
            if (ConfigManager.ConfigMain.Default_screen_to_start != -1) {
                screenToStart = (MainScreen) ConfigManager.ConfigMain.Default_screen_to_start;
            }
            switch (screenToStart) {
                case MainScreen.Tournament:
                // The Tournament case opens ApplicationRoot rather than a tournament screen
                // directly.
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new ApplicationRoot()));
                break;
                case MainScreen.ZeroMagicShopModal:
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new MagicShopMetaScreen()));
                break;
                case MainScreen.TournamentCooldownModal:
                // Publishes the current Unix time as the cooldown start before opening the
                // cooldown screen.
                EventBus.Instance.Publish<TournamentChannel.SetCooldownStartTime>(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp()));
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new TournamentCooldownScreen()));
                break;
                case MainScreen.TournamentWinModal:
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new TournamentWinScreen(Manager.ScreenType.Modal)));
                break;
                case MainScreen.FacebookExampleModal:
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new FacebookExampleScreen(Manager.ScreenType.Modal)));
                break;
                case MainScreen.GameResultsModal:
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new GameResultsScreen(Manager.ScreenType.Modal)));
                break;
                case MainScreen.TournamentNoTree:
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new TournamentNoTreeMetaScreen()));
                break;
                case MainScreen.PracticeGame:
                eventBus.Publish<NavigationChannel.Open>(new NavigationChannel.Open(new PracticeGameScreen()));
                break;
            }
        }
	}
}

/*
 * Declares navigation screen types as classes nested in MHNavigationChannel, grouped into a root
 * screen, "meta" screens and "real" screens. None of them holds any members besides constructors,
 * which only pass a fixed boolean, plus an optional ScreenType for real screens, to the base
 * class. The type name is the only thing that sets one screen apart from another here.
 */
using UnityEngine;
using Jalbelio.Navigation;
using Jalbelio.Events;
using static Jalbelio.Navigation.Manager;
namespace AlraVex
{
    /// <summary>
    /// A GameEvent used as a container; the screens are referenced as
    /// MHNavigationChannel.ClassName.
    /// </summary>
    public class MHNavigationChannel : GameEvent
    {
        #region root scenes
        /// <summary>
        /// The only RootScreen subclass here; it passes false to its base.
        /// </summary>
        public class ApplicationRoot : RootScreen
        {
            public ApplicationRoot() : base(false) { }
        }
        #endregion
        #region "meta" object screens
        /// <summary>
        /// Every class in this region passes true to MHScreen and has only a parameterless
        /// constructor, so no ScreenType can be given for them.
        /// </summary>
        public class ApplicationStartMetaScreen : MHScreen
        {
            public ApplicationStartMetaScreen() : base(true) {    }
        }
        public class TournamentBeforeMetaScreen : MHScreen
        {
            public TournamentBeforeMetaScreen() : base(true) { }
        }
        public class XpromoMetaScreen : MHScreen
        {
            public XpromoMetaScreen() : base(true) { }
        }

        public class TournamentMetaScreen : MHScreen
        {
            public TournamentMetaScreen() : base(true) { }
        }

        public class TournamentAfterMetaScreen : MHScreen
        {
            public TournamentAfterMetaScreen() : base(true) { }
        }

        public class TournamentWinMetaScreen : MHScreen
        {
            public TournamentWinMetaScreen() : base(true) { }
        }

        public class TournamentLoseMetaScreen : MHScreen
        {
            public TournamentLoseMetaScreen() : base(true) { }
        }

        /// <summary>
        /// MagicShopMetaScreen and MagicShopScreen are separate types built with different flags.
        /// GameStart, MainMenu and TournamentWin also exist in both a meta and a real form, so pick
        /// the one from the intended region.
        /// </summary>
        public class MagicShopMetaScreen : MHScreen
        {
            public MagicShopMetaScreen() : base(true) {    }
        }

        public class GameStartMetaScreen : MHScreen
        {
            public GameStartMetaScreen() : base(true) { }
        }

        

        public class GameEndMetaScreen : MHScreen
        {
            public GameEndMetaScreen() : base(true) { }
        }

        public class TournamentNoTreeMetaScreen : MHScreen
        {
            public TournamentNoTreeMetaScreen() : base(true) { }
        }

        public class MainMenuMetaScreen : MHScreen
        {
            public MainMenuMetaScreen() : base(true) { }
        }

        public class AfterWinTournamentMetaScreen : MHScreen
        {
            public AfterWinTournamentMetaScreen() : base(true) { }
        }
        public class AfterLoseTournamentMetaScreen : MHScreen
        {
            public AfterLoseTournamentMetaScreen() : base(true) { }
        }
        #endregion
        #region "real" screens
        /// <summary>
        /// Every class in this region passes false to MHScreen and has two constructors: a
        /// parameterless one, and one that forwards a ScreenType to the base's two-argument
        /// constructor. A new screen should copy this pattern so both ways of constructing it
        /// exist.
        /// </summary>
        public class TournamentStartScreen : MHScreen
        {
            public TournamentStartScreen() : base(false) { }
            public TournamentStartScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class TournamentRoundScreen : MHScreen
        {
            public TournamentRoundScreen() : base(false) { }
            public TournamentRoundScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class GameStartScreen : MHScreen
        {
            public GameStartScreen() : base(false) { }
            public GameStartScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class GameResultsScreen : MHScreen
        {
            public GameResultsScreen() : base(false) { }
            public GameResultsScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class TournamentCooldownScreen : MHScreen
        {
            public TournamentCooldownScreen() : base(false) { }
            public TournamentCooldownScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class TournamentTreeScreen : MHScreen
        {
            public TournamentTreeScreen() : base(false) { }
            public TournamentTreeScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class TournamentTreeEndTransitionScreen : MHScreen
        {
            public TournamentTreeEndTransitionScreen() : base(false) { }
            public TournamentTreeEndTransitionScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class MagicShopScreen : MHScreen
        {
            public MagicShopScreen() : base(false) { }
            public MagicShopScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class NarrowLossShopScreen : MHScreen
        {
            public NarrowLossShopScreen() : base(false) { }
            public NarrowLossShopScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class TournamentWinScreen : MHScreen
        {
            public TournamentWinScreen() : base(false) { }
            public TournamentWinScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class TournamentWinTransitionScreen : MHScreen
        {
            public TournamentWinTransitionScreen() : base(false) { }
            public TournamentWinTransitionScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class LeaderboardWinScreen : MHScreen
        {
            public LeaderboardWinScreen() : base(false) { }
            public LeaderboardWinScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class LeaderboardLoseScreen : MHScreen
        {
            public LeaderboardLoseScreen() : base(false) { }
            public LeaderboardLoseScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class FacebookExampleScreen : MHScreen
        {
            public FacebookExampleScreen() : base(false) { }
            public FacebookExampleScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class MainMenuScreen : MHScreen
        {
            public MainMenuScreen() : base(false) { }
            public MainMenuScreen(ScreenType _screenType) : base(false, _screenType) { }
        }

        public class NaggingScreen : MHScreen
        {
            public NaggingScreen() : base(false) { }
            public NaggingScreen(ScreenType _screenType) : base(false, _screenType) { }
        }

        public class LeaderboardRewardScreen : MHScreen
        {
            public LeaderboardRewardScreen() : base(false) { }
            public LeaderboardRewardScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class RateUsScreen : MHScreen
        {
            public RateUsScreen() : base(false) { }
            public RateUsScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class FTUEScreen : MHScreen
        {
            public FTUEScreen() : base(false) { }
            public FTUEScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class PracticeGameScreen : MHScreen
        {
            public PracticeGameScreen() : base(false) { }
            public PracticeGameScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class AfterPracticeScreen : MHScreen
        {
            public AfterPracticeScreen() : base(false) { }
            public AfterPracticeScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        /// <summary>
        /// Unlike its siblings, this name does not end in Screen, but it follows the same
        /// constructor pattern; refer to it by this exact name.
        /// </summary>
        public class FTUEScreenAfterFTUE : MHScreen
        {
            public FTUEScreenAfterFTUE() : base(false) { }
            public FTUEScreenAfterFTUE(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class SplashScreenLoaderScreen : MHScreen
        {
            public SplashScreenLoaderScreen() : base(false) { }
            public SplashScreenLoaderScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class FourKingsAnimationScreen : MHScreen
        {
            public FourKingsAnimationScreen() : base(false) { }
            public FourKingsAnimationScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class QuestsScreen : MHScreen
        {
            public QuestsScreen() : base(false) { }
            public QuestsScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class DebugModalScreen : MHScreen
        {
            public DebugModalScreen() : base(false) { }
            public DebugModalScreen(ScreenType _screenType) : base(false, _screenType) { }
        }



        public class QuitScreen : MHScreen
        {
            public QuitScreen() : base(false) { }
            public QuitScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class QuitMenuScreen : MHScreen
        {
            public QuitMenuScreen() : base(false) { }
            public QuitMenuScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class ConvertDuringRoundScreen : MHScreen
        {
            public ConvertDuringRoundScreen() : base(false) { }
            public ConvertDuringRoundScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class NewGameMenuScreen : MHScreen
        {
            public NewGameMenuScreen() : base(false) { }
            public NewGameMenuScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        public class MenuBarScreen : MHScreen
        {
            public MenuBarScreen() : base(false) { }
            public MenuBarScreen(ScreenType _screenType) : base(false, _screenType) { }
        }
        #endregion
    }
}

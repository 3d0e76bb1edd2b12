/*
 * Navigation node that decides whether the tower leaderboard modal should open, and attaches it.
 * IsValid either takes a bool argument as its answer or compares the player's current score with
 * the daily leaderboard points gathered through provider listeners. The autoHide flag set there is
 * applied to the modal in CustomModalSetup and reset to true by Deattach.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalbelio.Events;
using Jalbelio.Navigation;
using Jalbelio;
using Jalbelio.Modals;
using Jalbelio.MHResources;
using Jalbelio.Tower;
using AlraVex;
using Jalbelio.Leaderboard;

namespace Jalbelio.Navigation {
    public class TowerLeaderboardNode : Node {

        TowerTournamentManager tournamentManager;
       
        #region Inspector variables
        bool autoHide = true;
        #endregion

        /// <summary>
        /// A bool argument is returned directly and turns auto-hide off for this showing.
        /// </summary>
        public override bool IsValid (object args) {
            autoHide = true;
            if(args != null && (args is bool)) {
                autoHide = false;
                return (bool) args;
            }
            else {

                if(tournamentManager == null) {
                    // The tournament manager is kept across calls; if no provider has answered,
                    // IsValid returns false.
                    EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, delegate(StickyChannel.ProviderRequestAsync<BaseTournamentManager> e) {
                        tournamentManager = e.instance as TowerTournamentManager;
                    });
                }

                if(tournamentManager == null) {
                    return false;
                }

                bool showLeaderboard = false;

                int currentScore = 0;
                int leaderboardScore = 0;

                LeaderboardRanksServerData data = null;

                // The score and points stay 0, and data stays null, unless the providers answer
                // while their listeners are being added.
                EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase>>(this, delegate(StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase> e) {
                    currentScore = e.instance.ScoreCurrentMemory;
                });

                EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<LeaderboardBase>>(this, delegate(StickyChannel.ProviderRequestAsync<LeaderboardBase> e) {

                    data = e.instance.GetLatestRank(LeaderboardTypes.Types.TOWER_DAILY);
                    if(data != null && data.GetCurrentVersionPoints() != null) {
                        leaderboardScore = (int)data.GetCurrentVersionPoints();
                    }

                });

                // The providers have answered, so their listeners are not kept for the next call.
                EventBus.Instance.RemoveAllListeners(this);

                // Without leaderboard data nothing is shown. After a win, the modal shows only for
                // a nonzero score at least equal to the daily points: a score of 120 against 100
                // shows it, while 80 does not. A game with no win shows it whenever data exists.
                if(data != null) {

                    EndGameResultTower result = (EndGameResultTower)tournamentManager.GetGameResult();

                    if(result.IsAnyWin()) {
                        if(data != null && currentScore != 0 && currentScore >= leaderboardScore) {
                            showLeaderboard = true;
                         }
                    }
                    else {
                        showLeaderboard = true;
                    }
                }


                return showLeaderboard;
            }


        }



        public override void Attach (MHScreen screen, object args) {
            AttachModalWithCallback(GetResourceSlug("Modal"), screen);

        }

        /// <summary>
        /// Auto-hide is turned on for the modal only when IsValid left autoHide true.
        /// </summary>
        override protected void CustomModalSetup(GameObject go) {
            if(autoHide) {
                go.GetComponent<TowerLeaderboardModal>().EnableAutoHide();
            }
        }

        public override void Deattach (MHScreen screen, object args) {
            autoHide = true;
        }

        override public string GetFeatureSlug () {
            return "TowerLeaderboard";
        }

        /// <summary>
        /// The modal is required once, and four avatar instances are pooled.
        /// </summary>
        public override NodeResources GetResourcePaths () {

            List<ResourceOptions> resources = new List<ResourceOptions>();

            resources.Add(new ResourceOptions(GetResourceSlug("Modal"), ResourceType.Required, 1));
            resources.Add(new ResourceOptions(new FeatureSkinElementSlugs("Avatar", "Avatar"), ResourceType.Pooled, 4));

            return new NodeResources(resources);
        }
    }
}

/*
 * Navigation node for the lose leaderboard modal: it decides whether the modal may open and
 * attaches it. A bool argument decides directly; otherwise the node is valid only while the
 * tournament cooldown still has seconds left.
 */
using Jalbelio.Events;
using Jalbelio.Navigation;
using AlraVex;
using UnityEngine;

namespace Jalbelio.Navigation {
    public class LeaderboardLoseNode : Node {

        TournamentManager tournamentManager;

        #region Actual Node logic
        public LeaderboardLoseNode() {
            // The tournament manager arrives through a provider-request listener registered at
            // construction, and `IsValid` depends on it having been delivered.
            EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, delegate(StickyChannel.ProviderRequestAsync<BaseTournamentManager> ev) {
                tournamentManager = ev.instance as TournamentManager;
            });
        }

        public override bool IsValid( object args ) {
            // A bool argument overrides the cooldown check entirely, forcing or blocking the
            // modal.
            if (args is bool) {
                return (bool)args;
            }

            // Without a delivered manager the cooldown cannot be read, so the node throws instead
            // of guessing.
            if (tournamentManager == null) {
                throw new UnityException ("TournamentCooldownNode ProviderRequest did not returned tournamentManager");
            }
            return tournamentManager.GetCooldownSecondsRemained() > 0;
        }
        #endregion
        #region Modal Methods

        public override void Attach( MHScreen screen, object args ) {
            AttachModalWithCallback(GetResourceSlug("LeaderboardLose"), screen);
        }

        public override void Deattach( MHScreen screen, object args ) {}

        #endregion

        #region IResource
        public override string GetFeatureSlug() {
            return "LeaderboardLoseModal";
        }
        #endregion
    }
}

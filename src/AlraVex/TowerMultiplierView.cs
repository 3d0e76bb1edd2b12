/*
 * Shows the tower score multiplier as "x" followed by its value and replays the child
 * "UpdateMultiplier" animations when that label changes. It refreshes when the
 * PlayerStorageTowerBase provider answers, on each tournament round start and on every enable.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalbelio;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Navigation;
using AlraVex;

namespace AlraVex {
	public class TowerMultiplierView : MHBehaviour {

		public Text roundNumberText;

		private PlayerStorageTowerBase storage;
		private TowerScoreMHModule module;

		void Start () {
			module = MHBehaviour.GetMHModule<TowerScoreMHModule>();

			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase>>(this, delegate(StickyChannel.ProviderRequestAsync<PlayerStorageTowerBase> e) {
				storage = e.instance;
				UpdateRoundNumber();
			});

			EventBus.Instance.AddListener<NavigationChannelTournament.TournamentRoundStart>(this, delegate(NavigationChannelTournament.TournamentRoundStart e) {
				UpdateRoundNumber();
			});
		}

		void OnEnable () {
			UpdateRoundNumber();
		}

		void OnDestroy() {
			EventBus.Instance.RemoveAllListeners(this);
		}

		/// <summary>
		/// Does nothing until both storage and module are set, so the call from OnEnable, which
		/// Unity runs before Start, is a no-op the first time. If GetMultiplier returns 3, the
		/// label becomes "x3". A later call that again yields 3 leaves the text unchanged and skips
		/// the animation.
		/// </summary>
		public void UpdateRoundNumber () {
			if(storage != null && module != null) {
				int multiplier = module.GetMultiplier(storage.RoundCurrent);
				string text = "x" + multiplier;
				string currentText = roundNumberText.text;
				roundNumberText.text =  text;

				if(roundNumberText.text != currentText) {
					AnimationHelper.StartAllAnimationsInChildren(gameObject, "UpdateMultiplier");
				}
			}
		}
	}
}

/*
 * A modal view model. When shown, it listens for the tournament-manager provider request, logs the
 * versus tournament's winner when that request arrives, and finishes the modal at once. On detach
 * it removes every listener it registered on the event bus. Its other modal callbacks do nothing.
 */
using UnityEngine;
using Jalbelio;
using Jalbelio.Base;
using Jalbelio.Events;
using DG.Tweening;
using AlraVex;
using Jalbelio.Modals;


namespace Jalbelio.VersusSolitaire {
	public class WinLocalTournamentVM : MHBehaviour, IModalEventListener {

		ModalViewModel myModalView;

		public void AtModalAttach(ModalChannel.AtModalAttach e) {
			myModalView = e.modalViewModel;
		}

		public void AtModalShow(ModalChannel.AtModalShow e) {
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, (ev) => {
				// The instance is cast to the versus subtype, so any other manager type throws
				// InvalidCastException here.
				this.Log("Show winner " + ((VersusTournamentManager)ev.instance).versusTournament.GetTournamentWinner());
			});
			myModalView.Finish();
		}

		public void AtModalClickOverlay(ModalChannel.AtModalClickOverlay e) {}
		public void AtModalHide(ModalChannel.AtModalHide e) {}

		public void AtModalDetach(ModalChannel.AtModalDetach e) {
			EventBus.Instance.RemoveAllListeners(this);
		}

		public void AtModalClickClose(ModalChannel.AtModalTouchClose e) {}
		public void AtModalEnter(ModalChannel.AtModalEnter e) {}
		public void AtModalExit(ModalChannel.AtModalExit e) {	}
		public void AtModalInAnimationFinished(ModalChannel.AtModalInAnimationFinished e) {}
		public void AtModalOutAnimationFinished(ModalChannel.AtModalOutAnimationFinished e) {}
	}
}

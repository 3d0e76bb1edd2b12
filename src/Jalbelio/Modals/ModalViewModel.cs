/*
 * Shows content as a modal and runs its lifecycle on a fresh ModalModel bus. Open subscribes the
 * content's listeners and publishes attach and show; after an optional timed transition it
 * publishes enter and in-animation finished, then announces itself on the global bus. Finish
 * publishes hide and exit, waits for the out transition, then publishes out-animation finished and
 * detach, unsubscribes the listeners and calls detached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.Navigation;

namespace Jalbelio.Modals
{
	/// <summary>
	/// The frame a node's prefab is shown in: the content, an overlay and a close button. It runs
	/// the modal's lifecycle on its model's bus for the IModalEventListeners of the content.
	/// </summary>
	public class ModalViewModel : MHBehaviour
	{
		public GameObject myContentGO;
		public Button closeButton;
		public Button overlay;
		public float transitionSeconds = 0.3f;

		private ModalModel model;
		private IModalEventListener[] listeners = new IModalEventListener[0];
		private bool ignoreExitTransition;
		private NodeTransitionsViewModel transitions;
		private Action detached;
		private bool finishing;
		/// <summary>
		/// True while a tween runs, so OnDestroy can end a transition whose OnComplete never came.
		/// </summary>
		private bool inTransition;

		public ModalModel GetModel()
		{
			return model;
		}

		public void Open(GameObject content, bool ignoreEnterTransition, bool ignoreExitTransition, NodeTransitionsViewModel transitions, Action detached)
		{
			model = new ModalModel();
			this.ignoreExitTransition = ignoreExitTransition;
			this.transitions = transitions;
			this.detached = detached;
			ModalInsertable insertable = content.GetComponent<ModalInsertable>();
			if (insertable != null) insertable.modalView = this;

			// Passing true includes inactive children, so listeners on hidden parts of the content
			// still hear the lifecycle.
			listeners = content.GetComponentsInChildren<IModalEventListener>(true);
			foreach (IModalEventListener listener in listeners)
			{
				model.myBus.AddListener<ModalChannel.AtModalAttach>(listener, listener.AtModalAttach);
				model.myBus.AddListener<ModalChannel.AtModalShow>(listener, listener.AtModalShow);
				model.myBus.AddListener<ModalChannel.AtModalInAnimationFinished>(listener, listener.AtModalInAnimationFinished);
				model.myBus.AddListener<ModalChannel.AtModalEnter>(listener, listener.AtModalEnter);
				model.myBus.AddListener<ModalChannel.AtModalClickOverlay>(listener, listener.AtModalClickOverlay);
				model.myBus.AddListener<ModalChannel.AtModalTouchClose>(listener, listener.AtModalClickClose);
				model.myBus.AddListener<ModalChannel.AtModalHide>(listener, listener.AtModalHide);
				model.myBus.AddListener<ModalChannel.AtModalExit>(listener, listener.AtModalExit);
				model.myBus.AddListener<ModalChannel.AtModalOutAnimationFinished>(listener, listener.AtModalOutAnimationFinished);
				model.myBus.AddListener<ModalChannel.AtModalDetach>(listener, listener.AtModalDetach);
			}
			// Clicks only publish events and nothing in this class closes the modal, so the
			// listeners must react to them.
			closeButton.onClick.AddListener(() => model.myBus.Publish(new ModalChannel.AtModalTouchClose(false)));
			overlay.onClick.AddListener(() => model.myBus.Publish(new ModalChannel.AtModalClickOverlay()));

			model.myBus.Publish(new ModalChannel.AtModalAttach(this));
			model.myBus.Publish(new ModalChannel.AtModalShow());
			// With ignoreEnterTransition, the callback runs at once, before Open returns.
			Transition(ignoreEnterTransition, () => {
				model.myBus.Publish(new ModalChannel.AtModalEnter());
				model.myBus.Publish(new ModalChannel.AtModalInAnimationFinished());
				// This goes to the global EventBus rather than the modal's bus, so code outside
				// the modal learns which modal is current once it has entered.
				EventBus.Instance.Publish(new SlotChannel.CurrentModalChanged(this));
			});
		}

		/// <summary>
		/// Hides the modal and detaches it after its out animation; a second call does nothing.
		/// </summary>
		public void Finish()
		{
			if (finishing) return;
			finishing = true;
			model.myBus.Publish(new ModalChannel.AtModalHide());
			model.myBus.Publish(new ModalChannel.AtModalExit());
			Transition(ignoreExitTransition, () => {
				model.myBus.Publish(new ModalChannel.AtModalOutAnimationFinished());
				model.myBus.Publish(new ModalChannel.AtModalDetach());
				// Listeners are removed only after detach is published, so they still hear it.
				RemoveListeners();
				detached();
			});
		}

		private void Transition(bool ignore, Action finished)
		{
			if (ignore)
			{
				finished();
				return;
			}
			// Every BeginTransition is paired with one EndTransition: OnComplete ends it, or
			// OnDestroy does if the tween is killed first.
			transitions.BeginTransition();
			inTransition = true;
			float progress = 0f;
			// The tweened value is never read; the tween only waits transitionSeconds (0.3 s by
			// default). SetTarget lets DOTween.Kill(this) stop it.
			DOTween.To(() => progress, x => progress = x, 1f, transitionSeconds).SetTarget(this).OnComplete(() => {
				inTransition = false;
				finished();
				transitions.EndTransition();
			});
		}

		public void ShowCloseButton()
		{
			closeButton.gameObject.SetActive(true);
		}

		public void HideCloseButton()
		{
			closeButton.gameObject.SetActive(false);
		}

		public void MoveCloseButtonToPosition(Vector3 position)
		{
			closeButton.transform.position = position;
		}

		private void RemoveListeners()
		{
			foreach (IModalEventListener listener in listeners) model.myBus.RemoveAllListeners(listener);
		}

		void OnDestroy()
		{
			if (model != null) RemoveListeners();
			// Kills any pending tween without completing it, so its finished callback never runs
			// after destruction.
			DOTween.Kill(this);
			// Balances the BeginTransition whose OnComplete was just killed.
			if (inTransition) transitions.EndTransition();
		}
	}
}

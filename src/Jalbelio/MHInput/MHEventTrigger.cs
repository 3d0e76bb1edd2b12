/*
 * Lets designers wire swipe and button events to UnityEvent callbacks in the inspector, in the
 * manner of Unity's EventTrigger. Each serialized Entry pairs an event type with a callback. When
 * a swipe or button event reaches this component, Execute invokes every entry of the matching type
 * in list order.
 */
using Jalbelio.Base;
using UnityEngine.Events;

namespace Jalbelio.MHInput {
	// Main Player Input Event Triggers
	public enum MHEventTriggerType {
		Touch = 0,
		BeginDrag = 1,
		Drag = 2,
		EndDrag = 3,
		Hover = 9,
		Swipe = 13,
		Button = 14
	}

	//Interface for each event
	public interface ISwipeHandler : UnityEngine.EventSystems.IEventSystemHandler {
		void OnSwipe (SwipeEventData eventData);
	}

	public interface IButtonHandler : UnityEngine.EventSystems.IEventSystemHandler {
		void OnButton (ButtonEventData eventData);
	}

	[UnityEngine.AddComponentMenu("Event/OBDEZA Event Trigger")]
	public class MHEventTrigger : MHBehaviour, UnityEngine.EventSystems.IEventSystemHandler, ISwipeHandler, IButtonHandler {

		[System.Serializable]
		public class MHTriggerEvent : UnityEvent<UnityEngine.EventSystems.BaseEventData> {}

		[System.Serializable]
		public class Entry {
			public MHEventTriggerType eventID = new MHEventTriggerType();
			public MHTriggerEvent callback = new MHTriggerEvent();
		}

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<Entry> m_Delegates;
		/// <summary>
		/// Creates the list on first access, so a component deserialized without entries never
		/// hands out null.
		/// </summary>
		public System.Collections.Generic.List<Entry> triggers {
			get {
				if(m_Delegates == null)
					m_Delegates = new System.Collections.Generic.List<Entry>();
				return m_Delegates;
			}
			set {
				m_Delegates = value;
			}
		}

		protected MHEventTrigger()
		{}

		/// <summary>
		/// Several entries may share one event type and all of them fire; entries with a null
		/// callback are skipped.
		/// </summary>
		private void Execute ( MHEventTriggerType id, UnityEngine.EventSystems.BaseEventData eventData)
		{
			var delegateCount = triggers.Count;
			for(int i = 0; i < delegateCount; ++i)
			{
				var ent = triggers[i];
				if(ent.eventID == id && ent.callback != null)
					ent.callback.Invoke(eventData);
			}
		}

		#region Implementations

		/// <summary>
		/// Only Swipe and Button are routed by this class, so entries set to other event types
		/// never fire from here.
		/// </summary>
		public virtual void OnSwipe( SwipeEventData eventData ) {
			Execute( MHEventTriggerType.Swipe, eventData );
		}
		public virtual void OnButton( ButtonEventData eventData ) {
			Execute( MHEventTriggerType.Button, eventData );
		}

		#endregion

	}
}

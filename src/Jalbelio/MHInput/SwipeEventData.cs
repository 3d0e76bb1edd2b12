// Mainplayer Event trigger data containers

using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalbelio.MHInput
{
	public class SwipeEventData : BaseEventData {
		public MoveDirection direction;
		/// <summary>
		/// Carries the swipe direction with the event so ISwipeHandler receivers can read it.
		/// </summary>
		public SwipeEventData(EventSystem eventSystem, MoveDirection direction) : base(eventSystem) {
			this.direction = direction;
		}
	}
}

/*
 * Provides cached ExecuteEvents.EventFunction delegates, so swipe and button events can be sent
 * through Unity's ExecuteEvents just like its built-in handlers. Each wrapper casts the generic
 * event data to its specific type before calling the handler method.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalbelio.MHInput {

	public static class MHExecuteEvents
	{
		#region private functions under default namespace

		#region buttonHandler
		private static readonly ExecuteEvents.EventFunction<ISwipeHandler> s_swipeHandler = Execute;
		private static readonly ExecuteEvents.EventFunction<IButtonHandler> s_buttonHandler = Execute;

		private static void Execute(ISwipeHandler handler, BaseEventData eventData)
		{
			// ValidateEventData casts to SwipeEventData and fails if the data is of another type.
			handler.OnSwipe(ExecuteEvents.ValidateEventData<SwipeEventData>(eventData));
		}
		public static ExecuteEvents.EventFunction<ISwipeHandler> swipeHandler
		{
			get { return s_swipeHandler; }
		}
		private static void Execute(IButtonHandler handler, BaseEventData eventData)
		{
			handler.OnButton(ExecuteEvents.ValidateEventData<ButtonEventData>(eventData));
		}
		public static ExecuteEvents.EventFunction<IButtonHandler> buttonHandler
		{
			get { return s_buttonHandler; }
		}
		#endregion

		#endregion
	}
}

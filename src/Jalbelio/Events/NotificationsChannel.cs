/*
 * Each event carries only a NotificationType; what a type means is left to whoever listens.
 */
using DRADAFEN;

namespace Jalbelio.Events
{
	/// <summary>
	/// Local notifications to schedule or cancel.
	/// </summary>
	public class NotificationsChannel : GameEvent
	{
		public class ScheduleNotification : NotificationsChannel
		{
			public NotificationType type;

			public ScheduleNotification(NotificationType type)
			{
				this.type = type;
			}
		}

		public class CancelNotification : NotificationsChannel
		{
			public NotificationType type;

			public CancelNotification(NotificationType type)
			{
				this.type = type;
			}
		}
	}
}

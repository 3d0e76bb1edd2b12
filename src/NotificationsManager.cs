using AlraVex;
using DRADAFEN;
using Jalbelio.Base;
using Jalbelio.Events;

/// <summary>
/// Hands the notifications the game schedules and cancels to the device's local notifications:
/// CooldownCleared is due when the tournament cooldown ends, the others at once.
/// </summary>
public class NotificationsManager : MHModel
{
	private TournamentManager tournamentManager;

	public NotificationsManager()
	{
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, (e) => tournamentManager = e.instance as TournamentManager);
		EventBus.Instance.AddListener<NotificationsChannel.ScheduleNotification>(this, AtScheduleNotification);
		EventBus.Instance.AddListener<NotificationsChannel.CancelNotification>(this, (e) => LocalNotifications.Cancel(e.type.ToString()));
	}

	private void AtScheduleNotification(NotificationsChannel.ScheduleNotification e)
	{
		int delay = e.type == NotificationType.CooldownCleared ? tournamentManager.GetCooldownSecondsRemained() : 0;
		LocalNotifications.Schedule(e.type.ToString(), delay);
	}
}

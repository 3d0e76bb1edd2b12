/*
 * Names the two kinds of notification this code can tell apart.
 */
namespace DRADAFEN
{
	public enum NotificationType
	{
		CooldownCleared,
		Debug
	}
}

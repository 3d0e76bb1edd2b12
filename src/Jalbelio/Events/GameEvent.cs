namespace Jalbelio.Events
{
	/// <summary>
	/// Base of every event; channels derive from it and nest their events.
	/// </summary>
	public class GameEvent
	{
	}
}

namespace Jalbelio.Events
{
	/// <summary>
	/// The first-time tutorial's pages.
	/// </summary>
	public class FTUENavigationChannel : GameEvent
	{
		public class FTUEPageChangeStarted : FTUENavigationChannel {}
	}
}

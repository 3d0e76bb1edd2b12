using Jalbelio.Events;

namespace Jalbelio.Tower
{
	/// <summary>
	/// The tower view's climb: StartElevatorUp moves the floors down a floor, ElevatorUpFinished
	/// follows once they are in their slots again.
	/// </summary>
	public class TowerChannel : GameEvent
	{
		public class StartElevatorUp : TowerChannel {}

		public class ElevatorUpFinished : TowerChannel {}
	}
}

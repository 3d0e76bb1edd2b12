namespace Jalbelio.Tower
{
	/// <summary>
	/// Tracks the tower's rounds.
	/// </summary>
	public class TrackingManagerTower : TrackingManager
	{
		protected override string category
		{
			get { return "tower"; }
		}
	}
}

namespace Jalbelio.SinglePlayer
{
	/// <summary>
	/// Tracks the single-player tournament's games.
	/// </summary>
	public class TrackingManagerSinglePlayer : TrackingManager
	{
		protected override string category
		{
			get { return "single_player"; }
		}
	}
}

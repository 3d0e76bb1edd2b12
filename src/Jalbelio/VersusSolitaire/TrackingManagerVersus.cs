namespace Jalbelio.VersusSolitaire
{
	/// <summary>
	/// Tracks the classic tournament's games against opponents.
	/// </summary>
	public class TrackingManagerVersus : TrackingManager
	{
		protected override string category
		{
			get { return "versus"; }
		}
	}
}

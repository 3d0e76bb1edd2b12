using CrossPromo;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// Where a cross-promotion interstitial shows, and whether a flow opened it.
	/// </summary>
	public class XPromoArgs
	{
		public MHxPromo.PlacementZone placementZone;
		public bool fromFlow;
	}
}

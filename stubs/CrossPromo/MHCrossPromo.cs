// Stand-in for the cross-promotion service: no campaign is ever loaded, so no interstitial is valid in any zone.
using static CrossPromo.MHxPromo;

namespace CrossPromo
{
	public class MHCrossPromo
	{
		static MHCrossPromo instance;

		public static MHCrossPromo GetInstance()
		{
			if (instance == null) instance = new MHCrossPromo();
			return instance;
		}

		public bool HasAnyValidInterstitials(PlacementZone zone)
		{
			return false;
		}

		public void ShowAnyInterstitialType(PlacementZone zone)
		{
			UnityEngine.Debug.Log("MHCrossPromo: no interstitial for " + zone);
		}
	}
}

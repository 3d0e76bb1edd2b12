// Stand-in for the cross-promotion service: the places in the game where a campaign can show.
namespace CrossPromo
{
	public class MHxPromo
	{
		public enum PlacementZone
		{
			REWARDED_IN_SHOP,
			INTERSTITIAL_AFTER_MAGIC_FREE,
			INTERSTITIAL_AFTER_SHOP_CLOSED,
			INTERSTITIAL_BEFORE_NAGGING,
			INTERSTITIAL_IN_COOLDOWN_LOST
		}
	}
}

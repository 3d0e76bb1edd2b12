namespace Jalbelio.Navigation
{
	/// <summary>
	/// A cross-promotion interstitial shown in a flow, at the placement its args name.
	/// </summary>
	public class XPromoInterstitialScreen : MHScreen
	{
		public XPromoArgs xpromoArgs;

		public XPromoInterstitialScreen(Manager.ScreenType screenType, XPromoArgs xpromoArgs) : base(false, screenType)
		{
			this.xpromoArgs = xpromoArgs;
		}
	}
}

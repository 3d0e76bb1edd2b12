namespace Jalbelio.MHSupport
{
	/// <summary>
	/// Whether the rate-us modal has been shown, kept in the player prefs.
	/// </summary>
	public static class RateHelper
	{
		private const string rateModalShownKey = "rate_modal_shown";

		public static void SetRateModalShown(bool shown)
		{
			MHPlayerPrefs.SetPref(PrefType.INT, rateModalShownKey, shown ? 1 : 0);
		}
	}
}

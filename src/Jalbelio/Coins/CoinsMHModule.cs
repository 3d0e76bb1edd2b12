namespace Jalbelio.Coins
{
	/// <summary>
	/// Coins: the balance at install and the daily free coins.
	/// </summary>
	[System.Serializable]
	public class CoinsMHModule : MHModule
	{
		public MHModuleProperty install_quantity = new MHModuleProperty("install_quantity", 0);

		public MHModuleProperty dailySecondsCD = new MHModuleProperty("dailySecondsCD", 60 * 60 * 24);

		public MHModuleProperty dailyQuantity = new MHModuleProperty("dailyQuantity", 10);

		public override void AtStartApp()
		{
			// Publishes itself on the event bus as it is made.
			new CoinManager();
		}

		public bool IsFreeDailyActive()
		{
			return enabled.AsBool && dailyQuantity.AsInt > 0;
		}
	}
}

namespace Jalbelio.Diamonds
{
	/// <summary>
	/// Diamonds: the balance at install, what skipping a tournament cooldown costs and the daily
	/// free diamonds.
	/// </summary>
	[System.Serializable]
	public class DiamondsMHModule : MHModule
	{
		public MHModuleProperty install_quantity = new MHModuleProperty("install_quantity", 0);

		// diamonds that skip a tournament cooldown
		public MHModuleProperty cooldownQuantity = new MHModuleProperty("cooldownQuantity", 10);

		public MHModuleProperty dailySecondsCD = new MHModuleProperty("dailySecondsCD", 60 * 60 * 24);

		public MHModuleProperty dailyQuantity = new MHModuleProperty("dailyQuantity", 1);

		public override void AtStartApp()
		{
			// Publishes itself on the event bus as it is made.
			new DiamondsManager();
		}

		public bool IsFreeDailyActive()
		{
			return enabled.AsBool && dailyQuantity.AsInt > 0;
		}
	}
}

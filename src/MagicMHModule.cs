using System;
using SimpleJSON;
using Jalbelio.Framework.Modules;

#pragma warning disable 414

[System.Serializable]
public class MagicMHModule : MHModule
{
	// install magic quantity property
	public MHModuleProperty install_quantity = new MHModuleProperty("install_quantity", 5);

	// daily free seconds cooldown
	public MHModuleProperty dailySecondsCD = new MHModuleProperty("dailySecondsCD", 60 * 60 * 24);	// 1 day period

	// daily free, number of free systems
	public MHModuleProperty dailyQuantity = new MHModuleProperty("dailyQuantity", 1);

	public MagicMHModule() : base()
	{
	}

	public override void AtStartApp()
	{
		// The instance is not kept here; its constructor attaches it to the event bus and
		// publishes it.
		AlraVex.MagicManager mm = new AlraVex.MagicManager();
		mm.ToString();
	}

	public bool IsFreeDailyActive()
	{
		// The daily free grant needs the module enabled and a quantity above zero.
		return enabled.AsBool && dailyQuantity.AsInt > 0;
	}
}

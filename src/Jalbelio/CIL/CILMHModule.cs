using System;

namespace Jalbelio.CIL
{
	/// <summary>
	/// The player document: with facebook_connection the document follows the Facebook login,
	/// otherwise the device. Changes are sent wait_after_update_sec after the last one, and an
	/// empty sync goes out after idle_minutes_auto_sync without one.
	/// </summary>
	[Serializable]
	public class CILMHModule : MHModule
	{
		public MHModuleProperty facebook_connection = new MHModuleProperty("facebook_connection", false);
		public MHModuleProperty wait_after_update_sec = new MHModuleProperty("wait_after_update_sec", 2f);
		public MHModuleProperty idle_minutes_auto_sync = new MHModuleProperty("idle_minutes_auto_sync", 5);

		CILManager cilManager;

		public override void AtStartApp()
		{
			cilManager = new CILManager();
			if (facebook_connection.AsBool)
			{
				new FacebookManager();
			}
		}
	}
}

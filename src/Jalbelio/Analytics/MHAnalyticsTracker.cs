using System.Collections.Generic;

namespace Jalbelio.Analytics
{
	/// <summary>
	/// The ids this device and install are known by, as references for the player's document.
	/// </summary>
	public static class MHAnalyticsTracker
	{
		public static List<string> GetDeviceUserReferences()
		{
			return new List<string> { "device:" + MHDeviceID.deviceUniqueIdentifier, "session:" + MHSessionID.Get() };
		}
	}
}

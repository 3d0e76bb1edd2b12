using UnityEngine;

/// <summary>
/// The device's id, as the platform gives it.
/// </summary>
public static class MHDeviceID
{
	public static string deviceUniqueIdentifier
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}
}

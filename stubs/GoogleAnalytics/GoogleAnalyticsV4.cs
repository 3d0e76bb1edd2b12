// Stand-in for the Google Analytics plug-in's component: holds its settings; CustomAwake starts a tracker that only logs.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;
	public string productName;
	public string bundleIdentifier;
	public string bundleVersion;
	public bool sendLaunchEvent;
	public int dispatchPeriod;

	public bool started { get; private set; }

	public void CustomAwake()
	{
		started = true;
		Debug.Log("GoogleAnalyticsV4 tracking " + otherTrackingCode + " for " + productName + " " + bundleVersion);
	}
}

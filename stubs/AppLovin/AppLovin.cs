// Stand-in for the AppLovin ads SDK: no interstitial ever loads; the listener object is told so by SendMessage on the next frame.
using UnityEngine;
using UnityEngine.StandIn;

public static class AppLovin
{
	static string listenerName;

	public static void SetUnityAdListener(string gameObjectName)
	{
		listenerName = gameObjectName;
	}

	// Nothing to start: there is no ad network.
	public static void InitializeSdk()
	{
	}

	public static void PreloadInterstitial()
	{
		string target = listenerName;
		void LoadFailed()
		{
			Player.Updating -= LoadFailed;
			GameObject listener = target == null ? null : GameObject.Find(target);
			if (listener != null)
				listener.SendMessage("onAppLovinEventReceived", "LOADINTERFAILED", SendMessageOptions.DontRequireReceiver);
		}
		Player.Updating += LoadFailed;
	}
}

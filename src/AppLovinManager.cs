/*
 * Creates the dummy listener, registers it, initializes the SDK, preloads an interstitial and
 * publishes a splash wait event; any exception is only logged.
 */
using UnityEngine;
using Jalbelio;
using Jalbelio.Events;
using Jalbelio.Base;
using System;

public class AppLovinManager : MHModel
{
	string dummyListener;
	public AppLovinManager()
	{
		try{
			dummyListener = AppLovinDummyListener.CreateDummyListener();
			AppLovin.SetUnityAdListener (dummyListener);
			AppLovin.InitializeSdk();
			AppLovin.PreloadInterstitial();
			EventBus.Instance.Publish(new StickyChannel.SplashWaitForLoad());
		}catch(System.Exception ex){
			UnityEngine.Debug.LogException(ex);
		}
	}
}

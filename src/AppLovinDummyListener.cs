/*
 * A short-lived listener object that receives SDK event strings and ends the splash wait. The
 * first interstitial load result, whether success or failure, publishes the splash
 * finished-loading event and destroys the object. The splash loader's finished event also destroys
 * it. The destroyed flag stops either path from running twice and turns later events into no-ops.
 */
using UnityEngine;
using Jalbelio;
using Jalbelio.Base;
using Jalbelio.Events;

public class AppLovinDummyListener : MHBehaviour
{
	private bool destroyed;
	void Start()
	{
		EventBus.Instance.AddListener<SplashScreenLoaderChannel.SplashScreenLoaderFinished>(this, (e) => {
			if(!destroyed){
				destroyed = true;
				Destroy(this.gameObject);
			}
		});
	}

	void InterstialLoaded(bool success)
	{
		if(!destroyed)
		{
			EventBus.Instance.Publish(new StickyChannel.SplashFinishedLoading());
			destroyed = true;
			Destroy(this.gameObject);
		}
	}

	void onAppLovinEventReceived(string ev)
	{
		if(destroyed)
			return;

		switch(ev)
		{
			case "DISPLAYED":
			case "DISPLAYEDINTER":
				break;
			case "HIDDEN":
			case "HIDDENINTER":
				break;
			case "CLICKED":
				break;
			case "LOADFAILED":
			case "LOADINTERFAILED":
				InterstialLoaded(false);
				break;
			case "LOADED":
			case "LOADEDINTER":
				InterstialLoaded(true);
				break;
			case "VIDEOBEGAN":
			case "VIDEOSTOPPED":
			case "REWARDAPPROVED":
			case "REWARDOVERQUOTA":
			case "REWARDREJECTED":
			case "REWARDTIMEOUT":
			case "DISPLAYEDBANNER":
				break;
			default:
				Debug.LogError("onAppLovinEventReceived ev" + ev);
				break;
		}
	}

	/// <summary>
	/// Returns the new GameObject's name, which the manager registers with the SDK as its listener.
	/// </summary>
	public static string CreateDummyListener()
	{
		GameObject dummy = new GameObject();
		dummy.name = "DummyAppLovinListener";

		if(dummy.GetComponent<AppLovinDummyListener>() != null)
			throw new UnityException("AppLovin dummy listener already created!");

		dummy.AddComponent<AppLovinDummyListener>();
		return dummy.name;
	}
}

/*
 * At app start, creates the manager that sets up the SDK and its listener.
 */
using UnityEngine;
using Jalbelio;

[System.Serializable]
public class AppLovinMHModule : MHModule {

	AppLovinManager appLovin;
	public override void AtStartApp(){
		
		appLovin = new AppLovinManager();
		if(appLovin == null)
			throw new UnityException("Could not create AppLovinManager");
	}
}

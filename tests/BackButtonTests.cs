using Jalbelio.Events;
using Jalbelio.Navigation;
using UnityEngine;
using Xunit;

public class BackButtonTests : GameTest
{
	private static void PressBack()
	{
		Input.Press(KeyCode.Escape);
		Run(0.05f);
		Input.Release(KeyCode.Escape);
		Run(0.05f);
	}

	[Fact]
	public void EscapeClosesTheCurrentModalOnceTheSplashHasFinished()
	{
		new GameObject("BackButtonManager").AddComponent<BackButtonManager>();
		NavigationTests.RecordingListener listener = NavigationTests.OpenListenerModal();
		Run(0.5f);

		PressBack();
		Assert.DoesNotContain("close back", listener.heard);
		Run(0.5f);

		EventBus.Instance.Publish(new SplashScreenLoaderChannel.SplashScreenLoaderFinished(1f));
		PressBack();
		PressBack();
		Assert.Single(listener.heard, "close back");
		Run(0.5f);
		PressBack();
		Assert.Equal(2, listener.heard.FindAll(h => h == "close back").Count);

		EventBus.Instance.Publish(new QuitScreenChannel.DisableBackButton());
		Run(0.5f);
		PressBack();
		Assert.Equal(2, listener.heard.FindAll(h => h == "close back").Count);
	}

	[Fact]
	public void WithItsModuleDisabledItSwitchesItselfOff()
	{
		Jalbelio.Base.MHModel.GetMHModule<BackButtonMHModule>().enabled.value = false;
		var manager = new GameObject("BackButtonManager").AddComponent<BackButtonManager>();
		Run(0.1f);
		Assert.False(manager.gameObject.activeSelf);
	}
}

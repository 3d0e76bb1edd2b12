/*
 * Drives the back button with simulated Escape presses and checks which screen hears a close. One
 * test builds a bare BackButtonManager beside a listener modal taken from NavigationTests. The
 * others start the whole game through Program.Main and read the captured logs or the scene. Each
 * test runs frames between steps, so timing between presses is part of what it checks.
 */
using System.Linq;
using AlraVex;
using Jalbelio.Events;
using Jalbelio.Navigation;
using UnityEngine;
using Xunit;

public class BackButtonTests : GameTest
{
	/// <summary>
	/// Runs frames while Escape is held and again after it is released, so each call counts as one
	/// complete press before the caller asserts anything.
	/// </summary>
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

		// Before the splash-finished event is published, a press is expected to close nothing.
		PressBack();
		Assert.DoesNotContain("close back", listener.heard);
		Run(0.5f);

		EventBus.Instance.Publish(new SplashScreenLoaderChannel.SplashScreenLoaderFinished(1f));
		// Two presses in quick succession after the splash event record a single close. After a
		// further 0.5 s run, a third press adds the second.
		PressBack();
		PressBack();
		Assert.Single(listener.heard, "close back");
		Run(0.5f);
		PressBack();
		Assert.Equal(2, listener.heard.FindAll(h => h == "close back").Count);

		// Once DisableBackButton is published, a further press leaves the count at two.
		EventBus.Instance.Publish(new QuitScreenChannel.DisableBackButton());
		Run(0.5f);
		PressBack();
		Assert.Equal(2, listener.heard.FindAll(h => h == "close back").Count);
	}

	[Fact]
	public void WithItsModuleDisabledItSwitchesItselfOff()
	{
		// The module flag is cleared before the component is added. The manager is then expected
		// to deactivate its own GameObject within a 0.1 s run.
		Jalbelio.Base.MHModel.GetMHModule<BackButtonMHModule>().enabled.value = false;
		var manager = new GameObject("BackButtonManager").AddComponent<BackButtonManager>();
		Run(0.1f);
		Assert.False(manager.gameObject.activeSelf);
	}

	[Fact]
	public void AsTheHostStartsItEscapeClosesTheShopThenForfeitsTheGame()
	{
		var finished = new System.Collections.Generic.List<bool>();
		EventBus.Instance.AddListener<ShopChannel.ShopModalFinished>(this, e => finished.Add(e.userPurchased));
		Program.Main(new[] { "--seconds", "3" });
		ShopScreenTests.Tap(Object.FindObjectOfType<AddMagicButton>());
		Run(1f);
		Assert.NotNull(NavigationTests.Content<ShopModal>("MagicShopScreen"));

		// The first Escape closes the shop and reports one finish without a purchase, but does not
		// end the game. Only the second Escape, after a further wait, forfeits with 0 points.
		PressBack();
		Run(1f);
		Assert.Equal(new[] { false }, finished);
		Assert.DoesNotContain(logs, l => l.StartsWith("[GameModal] Game finished"));
		Run(0.5f);
		PressBack();
		Assert.Contains("[GameModal] Game finished Forfeit with 0 points", logs);
	}

	[Fact]
	public void AsTheHostStartsItEscapeOnTheLoseScreenResetsTheFlowAsItsCloseDoes()
	{
		// With these prefs set before start, finishing the main menu modal is expected to reach
		// the leaderboard lose screen within 2 s.
		PlayerPrefs.SetInt("ftue_step_main", 3);
		PlayerPrefs.SetInt(TournamentManager.cooldownStartKey, DateTimeUtil.GetUnixTimestamp());
		Program.Main(new[] { "--seconds", "3" });
		NavigationTests.OpenModal("MainMenuScreen").GetComponent<Jalbelio.Modals.ModalViewModel>().Finish();
		Run(2f);
		Assert.NotNull(NavigationTests.Content<LeaderboardLoseModal>("LeaderboardLoseScreen"));

		// A close tap while a shop is over it stays; once the shop is closed, Escape leaves.
		var close = NavigationTests.OpenModal("LeaderboardLoseScreen").GetComponent<Jalbelio.Modals.ModalViewModel>().closeButton;
		EventBus.Instance.Publish(new NavigationChannel.Open(new MHNavigationChannel.MagicShopScreen(Manager.ScreenType.Modal)));
		Run(1f);
		ShopScreenTests.Tap(close);
		PressBack();
		Run(1f);
		Assert.Null(Object.FindObjectOfType<ShopModal>());
		Assert.NotNull(Object.FindObjectOfType<LeaderboardLoseModal>());

		// With the shop gone, Escape removes the lose screen and the splash loader screen is
		// attached a second time, the same reset its close button gives.
		PressBack();
		Run(1f);
		Assert.Equal(2, logs.Count(l => l == "[Navigation] attach SplashScreenLoaderScreen"));
		Assert.Null(Object.FindObjectOfType<LeaderboardLoseModal>());
	}
}

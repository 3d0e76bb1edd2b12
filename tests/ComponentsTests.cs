/*
 * Stands up single components and modules on bare GameObjects, runs frames, and checks what they
 * display, log or publish. Module settings are written through their value fields before
 * AtStartApp or before the component's first run. Results are read from captured logs where
 * nothing else is exposed, and by reflection where a component keeps its state private.
 */
using System;
using System.Linq;
using AlraVex;
using DG.Tweening;
using Jalbelio.BoardMessages;
using Jalbelio.Currencies;
using Jalbelio.Events;
using Jalbelio.SinglePlayer;
using Jalbelio.Tower;
using Jalbelio.VersusSolitaire;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ComponentsTests : GameTest
{
	[Fact]
	public void TheAdsModuleHoldsTheSplashUntilNoInterstitialCouldLoad()
	{
		bool waiting = false, finished = false;
		AppLovinDummyListener.CreateDummyListener();
		Run(0.05f);
		// The dummy listener is expected to be gone once the splash finishes.
		EventBus.Instance.Publish(new SplashScreenLoaderChannel.SplashScreenLoaderFinished(1f));
		Run(0.05f);
		Assert.Null(GameObject.Find("DummyAppLovinListener"));

		EventBus.Instance.AddListener<StickyChannel.SplashWaitForLoad>(this, e => waiting = true);
		EventBus.Instance.AddListener<StickyChannel.SplashFinishedLoading>(this, e => finished = true);
		// Starting the module asks the splash to wait at once and lets it finish one short run
		// later, as no interstitial loads here.
		new AppLovinMHModule().AtStartApp();
		Assert.True(waiting);
		Assert.False(finished);
		Run(0.05f);
		Assert.True(finished);
		Assert.Null(GameObject.Find("DummyAppLovinListener"));
	}

	[Fact]
	public void OnlineUsersStayInTheBoundsOfTheHourPlusTheJitter()
	{
		var module = MHModuleBundle.GetModule<OnlineUsersMHModule>();
		module.min_users.value = 1000;
		module.max_users.value = 1300;
		module.round_modifer.value = 10;
		var users = new GameObject("OnlineUsers").AddComponent<OnlineUsersManager>();
		Run(0.05f);
		int hour = DateTime.Now.Hour;
		// The expected band depends on the hour: 1000–1150 before 9, 1100–1200 until 18, and
		// 1150–1300 after. With round_modifer 10, each reading may stray up to 9 outside the band,
		// clamped to the module's min and max. Any two readings differ by at most 18.
		int low = hour < 9 ? 1000 : hour < 18 ? 1100 : 1150, high = hour < 9 ? 1150 : hour < 18 ? 1200 : 1300;
		int first = users.GetOnlineUsers();
		for (int i = 0; i < 20; i++)
		{
			int count = users.GetOnlineUsers();
			Assert.InRange(count, Math.Max(1000, low - 9), Math.Min(1300, high + 9));
			Assert.InRange(count, first - 18, first + 18);
		}

		// With the module disabled, a new manager switches its own GameObject off.
		module.enabled.value = false;
		var disabled = new GameObject("OnlineUsers").AddComponent<OnlineUsersManager>();
		Run(0.05f);
		Assert.False(disabled.gameObject.activeSelf);
	}

	[Fact]
	public void VersionLabelTrackersCrashReportTabAndBoardMessageRules()
	{
		var label = new GameObject("Version").AddComponent<Text>();
		label.gameObject.AddComponent<VersionNumberDetector>();
		new GameObject("Bugsnag").AddComponent<BugsnagSessionInfo>();
		Run(0.05f);
		Assert.Equal("local - DEV_CHA1 - ANDREI -  1.0.local - MHModuleBundle:DEV_CHA1", label.text);

		var tracking = new TrackingManagerMHModule();
		// Each type name loads the matching manager class and logs it. Case matters: "Tower" with
		// a capital throws where "tower" works.
		foreach (var kind in new[] { ("default", typeof(TrackingManager)), ("versus", typeof(TrackingManagerVersus)), ("single_player", typeof(TrackingManagerSinglePlayer)), ("tower", typeof(TrackingManagerTower)) })
		{
			tracking.tracking_manager_type.value = kind.Item1;
			tracking.AtStartApp();
			Assert.Equal("Loaded TrackingManager of type " + kind.Item2, logs.Last());
		}
		tracking.tracking_manager_type.value = "Tower";
		Assert.Throws<UnityException>(() => tracking.AtStartApp());
		// A tournament win is expected to be logged under single_player.
		EventBus.Instance.Publish(new TournamentChannel.TournamentEnded(true));
		Assert.Contains("[Tracking] single_player tournament_won", logs);

		// Each player property update is mirrored into Bugsnag session metadata in publish order.
		// A null Facebook id is shown as "null", and the magic entry takes the new quantity, 5,
		// not the old 3.
		EventBus.Instance.Publish(new PlayerPropertiesChannel.FacebookIdPropertyUpdate(null));
		EventBus.Instance.Publish(new PlayerPropertiesChannel.PayingStatusPropertyUpdate(DRADAFEN.PayingStatus.regular));
		EventBus.Instance.Publish(new CurrenciesChannel.CurrencyQuantityHasBeenUpdated<Currency.Magic>(3, 5, CurrencyUpdateSource.Debug));
		EventBus.Instance.Publish(new PlayerPropertiesChannel.AiLevelPropertyUpdate(4));
		EventBus.Instance.Publish(new PlayerPropertiesChannel.UserLifetimePropertyUpdate(12));
		Assert.Equal(new[] { "session.MHSessionID = " + MHSessionID.Get(), "session.fb_id = null", "session.paying = regular", "session.magic = 5", "session.ai_level = 4", "session.lifetime = 12" },
			logs.Where(l => l.StartsWith("Bugsnag ")).Select(l => l.Substring(8)));

		var messages = new BoardMessagesMHModule();
		messages.has_sounds.value = false;
		messages.AtStartApp();
		// With has_sounds off, the default conditions have no sounds. A "versus" set name throws
		// instead.
		Assert.False(((DefaultBoardMessagesConditions)messages.GetConditions()).hasSounds);
		messages.conditions_set_name.value = "versus";
		Assert.Throws<UnityException>(() => messages.AtStartApp());
	}

	[Fact]
	public void ParticlesAreDrawnToTheTargetBoxColoursChangeAndTheRibbonPicksItsBackground()
	{
		var target = new GameObject("Target").AddComponent<BoxCollider>();
		target.transform.position = new Vector3(10, 0, 0);
		target.size = new Vector3(2, 2, 2);
		var particles = new GameObject("Particles").AddComponent<ParticleSystem>();
		particles.startLifetime = 2;
		var attractor = particles.gameObject.AddComponent<ParticleAttractor>();
		attractor.delay = 0.5f;
		attractor.target = target;
		attractor.ease = Ease.Linear;
		particles.Emit(2);
		var all = new ParticleSystem.Particle[2];
		particles.GetParticles(all);
		// Cutting particle 0's remaining lifetime to 1.4 of 2 makes it 0.6 s older than particle
		// 1. By the assertions, it is pulled linearly from the origin until it reaches the box's
		// near face at x = 9 (centre 10, half-size 1), while particle 1 has not moved.
		all[0].lifetime = 1.4f;
		particles.SetParticles(all, 2);
		Run(0.75f);
		particles.GetParticles(all);
		Assert.InRange(all[0].position.x, 4f, 5f);
		Run(0.8f);
		particles.GetParticles(all);
		Assert.Equal(new Vector3(9, 0, 0), all[0].position);
		Assert.Equal(Vector3.zero, all[1].position);
		// A particle that died is forgotten while others live on.
		all[1].lifetime = 1;
		particles.SetParticles(new[] { all[1] }, 1);
		Run(0.05f);
		// The attractor's private timers dictionary is read by reflection. A single entry after
		// only particle 1 remains shows that the dead particle's timer was removed.
		Assert.Single((System.Collections.IDictionary)typeof(ParticleAttractor).GetField("timers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(attractor));

		var colour = new GameObject("Colour").AddComponent<ChangeColor>();
		colour.toChangeImage = colour.gameObject.AddComponent<Image>();
		colour.color3 = Color.red;
		colour.ChangeToColor3();
		Assert.Equal(Color.red, colour.toChangeImage.color);

		var ribbon = new GameObject("Ribbon").AddComponent<RibbonViewModel>();
		var win = new GameObject("BackgroundGameResultWin");
		win.transform.SetParent(ribbon.transform);
		win.SetActive(false);
		var title = new GameObject("TitleText").AddComponent<Text>();
		title.transform.SetParent(win.transform);
		// The child set up for GameResultWin is switched on and its TitleText child gets the text.
		// No child is set up for CrossPromo, so that Init throws.
		ribbon.Init("You won", RibbonViewModel.Backgrounds.GameResultWin);
		Assert.True(win.activeSelf);
		Assert.Equal("You won", title.text);
		Assert.Throws<UnityException>(() => ribbon.Init(null, RibbonViewModel.Backgrounds.CrossPromo));
	}

	[Fact]
	public void TheCounterCountsInItsFormatAndTheShakeReturnsToItsPlace()
	{
		// Counting 0 to 10 over 1 s shows a middle value at 0.5 s, then "+10" with one completion
		// after 1.1 s. Positive end values carry a plus sign.
		var counter = new GameObject("Counter").AddComponent<Text>().gameObject.AddComponent<CounterUIFixedDuration>();
		counter.endValue = 10;
		counter.duration = 1;
		counter.OnStart = new UnityEngine.Events.UnityEvent();
		counter.OnComplete = new UnityEngine.Events.UnityEvent();
		int completed = 0;
		counter.OnComplete.AddListener(() => completed++);
		Run(0.05f);
		counter.StartCount();
		Run(0.5f);
		Assert.InRange(int.Parse(counter.GetComponent<Text>().text), 1, 9);
		Run(0.6f);
		Assert.Equal(("+10", 1), (counter.GetComponent<Text>().text, completed));
		counter.startValue = 10;
		counter.endValue = -4;
		// Counting 10 down to -4 at double speed finishes within 0.55 s, about half the 1 s
		// duration.
		counter.StartCount();
		counter.SpeedUpAnimation(2);
		Run(0.55f);
		Assert.Equal(("-4", 2), (counter.GetComponent<Text>().text, completed));

		var shake = new GameObject("Shake").AddComponent<RectTransform>().gameObject.AddComponent<ShakePosition>();
		var rect = shake.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(200, 50);
		rect.anchoredPosition = new Vector2(30, 0);
		shake.onComplete = new UnityEngine.Events.UnityEvent();
		shake.onComplete.AddListener(() => completed++);
		Run(0.05f);
		// The shake's completion fires when it ends, not when it starts: the count is still 2
		// right after the trigger. Over 15 frames of 0.017 s the offset from x = 30 peaks between
		// 5 and 10, then the rect is back at (30, 0) and the count is 3.
		shake.TriggerCustomEvent();
		Assert.Equal(2, completed);
		float furthest = 0;
		for (int i = 0; i < 15; i++)
		{
			Run(0.017f);
			furthest = Mathf.Max(furthest, Mathf.Abs(rect.anchoredPosition.x - 30));
		}
		Assert.InRange(furthest, 5f, 10f);
		Assert.Equal((new Vector2(30, 0), 3), (rect.anchoredPosition, completed));
	}
}

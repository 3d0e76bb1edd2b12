/*
 * Checks how ApplicationManager reacts to the app going to the background during a classic
 * tournament build. Each test starts the build, adds the manager and records StopGame and
 * ResetStack events in the order they arrive. Pause fakes time spent in the background, and the
 * asserts read the remaining cooldown from the tournament manager.
 */
using System.Collections.Generic;
using System.Reflection;
using AlraVex;
using Jalbelio.Events;
using Jalbelio.Navigation;
using UnityEngine;
using Xunit;

public class ApplicationManagerTests : TournamentTest
{
	TournamentManager tm;
	ApplicationManager app;
	readonly List<string> stops = new List<string>();

	void StartClassic()
	{
		StartBuild(ConfigBundles.DEV_CHA1);
		tm = (TournamentManager)Provided<BaseTournamentManager>();
		Manager.Instance.Setup();
		app = new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
		Run(0.1f);
		EventBus.Instance.AddListener<GameChannel.StopGame>(this, e => stops.Add("stop"));
		EventBus.Instance.AddListener<NavigationChannel.ResetStack>(this, e => stops.Add("reset"));
	}

	/// <summary>
	/// Pauses first so the manager records when the app went to the background, then moves that
	/// private timestamp back by the given seconds, as if the pause had lasted that long.
	/// </summary>
	void Pause(int secondsInBackground)
	{
		UnityEngine.StandIn.Player.Pause(true);
		FieldInfo wentToBg = typeof(ApplicationManager).GetField("timeAppWentToBg", BindingFlags.NonPublic | BindingFlags.Instance);
		wentToBg.SetValue(app, (int)wentToBg.GetValue(app) - secondsInBackground);
	}

	[Fact]
	public void APauseMidRoundStartsTheCooldownAShortOneClearsItAndALongOneStopsTheGame()
	{
		StartClassic();
		tm.StartTournamentOrNextRound();

		Pause(0);
		// A fresh cooldown is 900 s, the 15 minutes named in the log; 899 allows one second to
		// tick before the read.
		Assert.InRange(tm.GetCooldownSecondsRemained(), 899, 900);
		UnityEngine.StandIn.Player.Pause(false);
		Assert.Equal(0, tm.GetCooldownSecondsRemained());
		Assert.Empty(stops);

		Pause(901);
		UnityEngine.StandIn.Player.Pause(false);
		Run(0.1f);
		Assert.Equal(new[] { "stop", "reset" }, stops);
		Assert.Equal(0, tm.GetCooldownSecondsRemained());
		Assert.Contains(logs, l => l.Contains("it was in background for more than 15 minutes"));
	}

	[Fact]
	public void NoCooldownIsRecordedOutsideARoundOrWhileOneRuns()
	{
		StartClassic();
		Pause(0);
		UnityEngine.StandIn.Player.Pause(false);
		Assert.Equal(0, tm.GetCooldownSecondsRemained());

		tm.StartTournamentOrNextRound();
		// The cooldown began 100 s earlier, so if the pause leaves it alone, 900 - 100 = 800 s
		// remain.
		EventBus.Instance.Publish(new TournamentChannel.SetCooldownStartTime(DateTimeUtil.GetUnixTimestamp() - 100));
		EventBus.Instance.Publish(new TournamentChannel.CooldownStarted());
		Pause(0);
		UnityEngine.StandIn.Player.Pause(false);
		Assert.InRange(tm.GetCooldownSecondsRemained(), 799, 800);
	}
}

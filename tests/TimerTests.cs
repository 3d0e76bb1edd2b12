/*
 * Drives SmarterCountdown, SmarterTimer and SmarterStopwatch with simulated time through Run. The
 * tests check status events, step events, clock and text formatting, pause and resume, and
 * restarts.
 */
using System.Collections.Generic;
using Jalbelio.Timers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimerTests : GameTest
{
	[Fact]
	public void CountdownStepsDownAndFinishesAtZero()
	{
		var countdown = new SmarterCountdown("test");
		countdown.countToSeconds = 3;
		var statuses = new List<SmarterCountdown.Status>();
		var steps = new List<string>();
		countdown.StatusChanged.AddListener(s => statuses.Add(s));
		countdown.StepChanged.AddListener(c => steps.Add(c.GetCurrentStepAsClock()));

		countdown.StartCount();
		// A second start while the countdown is running throws.
		Assert.Throws<UnityException>(() => countdown.StartCount());
		Run(3.5f);

		Assert.Equal(new[] { SmarterCountdown.Status.Started, SmarterCountdown.Status.Finished }, statuses);
		// The first step is reported at start as 00:03, and the last one reaches 00:00.
		Assert.Equal("00:03", steps[0]);
		Assert.Contains("00:01", steps);
		Assert.Equal("00:00", steps[steps.Count - 1]);
	}

	[Fact]
	public void TimerCountsInEitherDirection()
	{
		// Up counts from 2 to 5 and down from 4 to 0. After 1.25 s each has moved one step, 2+1
		// and 4-1, so both read 00:03.
		var up = new SmarterTimer("up", 1) { startValueSeconds = 2, endValueSeconds = 5 };
		var down = new SmarterTimer("down", 1) { startValueSeconds = 4, endValueSeconds = 0 };
		up.StartCount();
		down.StartCount();

		Run(1.25f);
		Assert.Equal(SmarterCountdown.Status.Started, up.CurrentStatus);
		Assert.Equal("00:03", up.GetCurrentStepAsClock());
		Assert.Equal("00:03", down.GetCurrentStepAsClock());

		// After 4.25 s in all, both have reached their end values and finished.
		Run(3f);
		Assert.Equal(SmarterCountdown.Status.Finished, up.CurrentStatus);
		Assert.Equal("00:05", up.GetCurrentStepAsClock());
		Assert.Equal(SmarterCountdown.Status.Finished, down.CurrentStatus);
		Assert.Equal("00:00", down.GetCurrentStepAsClock());

		// Started again after its end, it counts again from the start.
		up.StartCount();
		Run(1.25f);
		Assert.Equal((SmarterCountdown.Status.Started, "00:03"), (up.CurrentStatus, up.GetCurrentStepAsClock()));
	}

	[Fact]
	public void StopwatchCountsPausesResumesRestartsAndFinishes()
	{
		var stopwatch = new SmarterStopwatch("watch", 0, 10);
		int finished = 0;
		stopwatch.OnStopWatchFinished.AddListener(() => finished++);
		stopwatch.StartCount();
		Run(2.1f);
		// timeSpan.Seconds holds whole seconds, so 2.1 s reads 2.
		Assert.Equal(2, stopwatch.timeSpan.Seconds);

		stopwatch.PauseCount();
		// The 3 s spent paused add nothing.
		Run(3f);
		Assert.Equal(2, stopwatch.timeSpan.Seconds);

		stopwatch.ResumeCount();
		Run(1.1f);
		Assert.Equal(3, stopwatch.timeSpan.Seconds);

		// Restarted at 8 with an end of 10, the stopwatch stops at 10 after 3 s and fires the
		// finish event once.
		stopwatch.RestartFromValue(8);
		Run(3f);
		Assert.Equal(10, stopwatch.timeSpan.Seconds);
		Assert.Equal(1, finished);
	}

	[Fact]
	public void CountdownExampleWritesTheClockIntoItsText()
	{
		var go = new GameObject("Clock");
		var text = go.AddComponent<Text>();
		var example = go.AddComponent<SmarterCountdownExample>();
		example.countToSeconds = 65;
		example.periodsDisplayCount = 2;
		example.clockFormat = @"mm\:ss";

		Run(0.1f);
		// With the mm:ss format, 65 s shows as 01:05; the text is green while running and red once
		// it reaches zero.
		Assert.Equal("01:05", text.text);
		Assert.Equal(Color.green, text.color);

		Run(66f);
		Assert.Equal("00:00", text.text);
		Assert.Equal(Color.red, text.color);
	}

	[Fact]
	public void CountdownTextShowsTheLargestPeriods()
	{
		var countdown = new SmarterCountdown("text");
		// This is 190807 s. Two display periods give the two largest, "2d 5h"; the accurate text
		// lists all four periods; the clock shows total hours, 48+5 = 53.
		countdown.countToSeconds = 2 * 86400 + 5 * 3600 + 7;
		countdown.periodsDisplayCount = 2;
		countdown.StartCount();

		Assert.Equal("2d 5h", countdown.GetCurrentStepAsText(true));
		Assert.Equal("2 days 5 hours", countdown.GetCurrentStepAsText());
		Assert.Equal("2d 5h 0m 7s", countdown.GetCurrentStepAsTextAccurate(true));
		Assert.Equal("53:00:07", countdown.GetCurrentStepAsClock());
	}
}

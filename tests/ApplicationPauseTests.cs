/*
 * Checks that pausing the app publishes ApplicationPaused at once and that resuming publishes
 * ApplicationResumed with the seconds spent paused; after the 1.1 s sleep the test accepts 1 or 2.
 */
using System.Threading;
using Jalbelio.Events;
using UnityEngine;
using Xunit;

public class ApplicationPauseTests : GameTest
{
	[Fact]
	public void PublishesPausedThenResumedWithTheSecondsInTheBackground()
	{
		new GameObject("ApplicationPause").AddComponent<ApplicationPause>();
		int paused = 0;
		ApplicationChannel.ApplicationResumed resumed = null;
		EventBus.Instance.AddListener<ApplicationChannel.ApplicationPaused>(this, e => paused++);
		EventBus.Instance.AddListener<ApplicationChannel.ApplicationResumed>(this, e => resumed = e);
		Run(0.1f);

		UnityEngine.StandIn.Player.Pause(true);
		Assert.Equal(1, paused);
		Assert.Null(resumed);
		Thread.Sleep(1100);
		UnityEngine.StandIn.Player.Pause(false);

		Assert.InRange(resumed.secondsPaused, 1, 2);
	}
}

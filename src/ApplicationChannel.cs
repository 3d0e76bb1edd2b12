/*
 * Nested event types for pausing and resuming, both for the application and inside a game; the
 * resume event carries the seconds spent paused.
 */
using UnityEngine;
using Jalbelio.Events;

public class ApplicationChannel : GameEvent {
	
	public class ApplicationPaused : ApplicationChannel {}

	public class ApplicationResumed : ApplicationChannel {
		public int secondsPaused { get; private set; }

		public ApplicationResumed(int secondsPaused) {
			this.secondsPaused = secondsPaused;
		}
	}

	public class ApplicationPausedInGame : ApplicationChannel {}

	public class ApplicationResumedInGame : ApplicationChannel {}
}

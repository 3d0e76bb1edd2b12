/*
 * Event types that mark the start and finish of splash-screen loading; the finish event carries
 * the loading time.
 */
using Jalbelio.Events;

public class SplashScreenLoaderChannel : GameEvent
{
	public class SplashScreenLoaderStarted : SplashScreenLoaderChannel
	{
	}

	public class SplashScreenLoaderFinished : SplashScreenLoaderChannel
	{
		public float loadingTime;

		public SplashScreenLoaderFinished(float loadingTime)
		{
			this.loadingTime = loadingTime;
		}
	}
}

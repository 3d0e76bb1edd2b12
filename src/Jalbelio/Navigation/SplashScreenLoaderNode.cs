using UnityEngine;
using Jalbelio.Events;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// The splash loader has no view: it announces the loading, waits while the ads manager asked
	/// the splash to wait (SplashWaitForLoad) until it has finished loading, then announces the end
	/// and closes, so the start flow goes on.
	/// </summary>
	public class SplashScreenLoaderNode : Node
	{
		private float startTime;

		public override bool IsValid(object args)
		{
			return true;
		}

		public override void Attach(MHScreen screen, object args)
		{
			startTime = Time.realtimeSinceStartup;
			eventBus.Publish(new SplashScreenLoaderChannel.SplashScreenLoaderStarted());

			// Both events are sticky, so a wait asked for, or a load finished, before the splash is
			// heard at once.
			bool waitForLoad = false;
			eventBus.AddListener<StickyChannel.SplashWaitForLoad>(this, e => waitForLoad = true);
			if (waitForLoad)
			{
				eventBus.AddListener<StickyChannel.SplashFinishedLoading>(this, e => FinishLoading());
			}
			else
			{
				FinishLoading();
			}
		}

		private void FinishLoading()
		{
			eventBus.RemoveAllListeners(this);
			eventBus.Publish(new SplashScreenLoaderChannel.SplashScreenLoaderFinished(Time.realtimeSinceStartup - startTime));
			eventBus.Publish(new NavigationChannel.Close(screen));
		}

		public override void Deattach(MHScreen screen, object args)
		{
			eventBus.RemoveAllListeners(this);
		}

		public override string GetFeatureSlug()
		{
			return "SplashScreenLoader";
		}
	}
}

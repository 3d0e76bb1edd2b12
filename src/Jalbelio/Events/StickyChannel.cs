namespace Jalbelio.Events
{
	/// <summary>
	/// Events kept by the bus after they are published: a listener added later gets the last one at
	/// once. This is how managers are provided to whoever asks.
	/// </summary>
	public class StickyChannel : GameEvent
	{
		public class ProviderRequestAsync<T> : StickyChannel
		{
			public T instance;

			public ProviderRequestAsync(T instance)
			{
				this.instance = instance;
			}
		}

		/// <summary>
		/// The splash is to wait until SplashFinishedLoading (the ads SDK is loading).
		/// </summary>
		public class SplashWaitForLoad : StickyChannel {}

		public class SplashFinishedLoading : StickyChannel {}
	}
}

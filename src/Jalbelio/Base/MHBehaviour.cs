using System.Collections;
using UnityEngine;
using Jalbelio.Events;

namespace Jalbelio.Base
{
	/// <summary>
	/// Base of the game's components: the global event bus from Start on, tagged logging and access
	/// to the build's modules.
	/// </summary>
	public class MHBehaviour : MonoBehaviour
	{
		public bool enabledLogging = true;

		protected IEventBus eventBus;

		protected virtual void Start()
		{
			eventBus = EventBus.Instance;
		}

		public void Log(string what)
		{
			Log(GetType().Name, what);
		}

		public void Log(string tag, string what)
		{
			if (enabledLogging) Logger.Info("[" + tag + "] " + what);
		}

		public void Log<T>(params T[] some)
		{
			Log(string.Join(" ", some));
		}

		/// <summary>
		/// A coroutine that waits the seconds (scaled time).
		/// </summary>
		public IEnumerator Delay(float seconds)
		{
			yield return new WaitForSeconds(seconds);
		}

		public static T GetMHModule<T>() where T : MHModule
		{
			return MHModuleBundle.GetModule<T>();
		}
	}
}

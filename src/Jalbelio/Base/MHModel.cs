using UnityEngine;

namespace Jalbelio.Base
{
	/// <summary>
	/// Base of the game's plain models: tagged logging, access to the build's modules and a shared
	/// MonoBehaviour to run coroutines on.
	/// </summary>
	public class MHModel
	{
		public bool enabledLogging = true;

		private class MHModelMono : MonoBehaviour {}

		private static MonoBehaviour monoInstance;
		public static MonoBehaviour mono
		{
			get
			{
				if (monoInstance == null)
				{
					GameObject go = new GameObject("MHModel");
					Object.DontDestroyOnLoad(go);
					monoInstance = go.AddComponent<MHModelMono>();
				}
				return monoInstance;
			}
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

		public static T GetMHModule<T>() where T : MHModule
		{
			return MHModuleBundle.GetModule<T>();
		}
	}
}

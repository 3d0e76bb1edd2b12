using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene, a fresh global event bus, the build's default configs and
/// modules, a clock at zero and the engine's random numbers from one seed; the game's files go to a temp folder.
/// </summary>
public abstract class GameTest : ConfigManager, IDisposable
{
	public static readonly string dataPath = Path.Combine(Path.GetTempPath(), "solitaire-tests-" + Environment.ProcessId);
	protected readonly List<string> logs = new List<string>();
	private readonly TextWriter consoleOut = Console.Out;

	static GameTest()
	{
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
	}

	protected GameTest()
	{
		UnityEngine.StandIn.Player.Reset();
		UnityEngine.Random.InitState(1);
		UnityEngine.PlayerPrefs.DeleteAll();
		DG.Tweening.DOTween.KillAll();
		typeof(Jalbelio.Events.EventBus).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		configMain = null;
		configApiKeys = null;
		configUrls = null;
		configStore = null;
		configVersion = null;
		MHModuleBundle.Unload();
		Console.SetOut(new LogWriter(logs));
	}

	public void Dispose()
	{
		Console.SetOut(consoleOut);
	}

	/// <summary>
	/// The instance provided sticky for T, or its default when none is.
	/// </summary>
	protected static T Provided<T>()
	{
		T found = default(T);
		Jalbelio.Events.EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<T>>(new object(), e => found = e.instance);
		return found;
	}

	protected static void Run(float seconds)
	{
		UnityEngine.StandIn.Player.Run(seconds);
	}

	private class LogWriter : StringWriter
	{
		private readonly List<string> logs;
		public LogWriter(List<string> logs) { this.logs = logs; }
		public override void WriteLine(string value) { logs.Add(value); }
	}
}

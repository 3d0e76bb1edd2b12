// The start: creates the scene's start objects, as Unity would from the first scene, and runs frames.
// Options: --seconds N (default 5), --bundle DEV_CHA1|DEV_SIM1|DEV_TOW1 (the build's module bundle),
// --screen NAME (the first screen, a MainScreen; Tournament by default), --forfeit-at S (the player closes the game),
// --pause-at S and --resume-at S (send OnApplicationPause at those seconds), --realtime true (frames keep
// pace with the real clock, so the game's server has time to answer).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

public static class Program
{
	// --texts-at S,...: what the screen shows at those seconds, each active text with its object's path.
	static void PrintTexts()
	{
		foreach (var text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text)))
		{
			string path = text.name;
			for (Transform parent = text.transform.parent; parent != null; parent = parent.parent) path = parent.name + "/" + path;
			Debug.Log("[Texts] " + path + ": " + text.text);
		}
	}

	public static void Main(string[] args)
	{
		var options = new Dictionary<string, string>();
		for (int i = 0; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];
		string value;
		float seconds = options.TryGetValue("seconds", out value) ? float.Parse(value) : 5f;
		float pauseAt = options.TryGetValue("pause-at", out value) ? float.Parse(value) : -1f;
		float resumeAt = options.TryGetValue("resume-at", out value) ? float.Parse(value) : -1f;
		float forfeitAt = options.TryGetValue("forfeit-at", out value) ? float.Parse(value) : -1f;
		var textsAt = new Queue<float>(options.TryGetValue("texts-at", out value) ? value.Split(',').Select(float.Parse) : new float[0]);
		bool realtime = options.TryGetValue("realtime", out value) && bool.Parse(value);
		if (options.TryGetValue("bundle", out value))
		{
			ConfigManager.ConfigMain.configBundle = (ConfigManager.ConfigBundles)Enum.Parse(typeof(ConfigManager.ConfigBundles), value);
		}

		new GameObject("MHModules").AddComponent<MHModulesStarter>();
		new GameObject("SceneStarter").AddComponent<SceneStarter>();
		new GameObject("ApplicationPause").AddComponent<ApplicationPause>();
		new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
		new GameObject("BackButtonManager").AddComponent<Jalbelio.Navigation.BackButtonManager>();
		var dashboard = new GameObject("Dashboard");
		dashboard.AddComponent<Jalbelio.Dashboard.DashboardControllerBase>();
		dashboard.AddComponent<Jalbelio.Dashboard.EventSystemDashboard>().enabledLogging = false;
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("DebugMenu/DebugMenu"));
		var debug = new GameObject("Debug");
		debug.AddComponent<DebugConsoleManager>();
		debug.AddComponent<DebugMagic>();
		debug.AddComponent<DebugShops>();
		if (MHModuleBundle.GetModule<TowerTournamentManagerMHModule>() != null)
		{
			debug.AddComponent<Jalbelio.Leaderboard.DebugTowerLeaderboard>();
		}
		var sound = new GameObject("Sound");
		sound.AddComponent<SoundManager>();
		sound.AddComponent<SoundPlayer>();
		new GameObject("OnlineUsers").AddComponent<AlraVex.OnlineUsersManager>();
		new GameObject("Version").AddComponent<UnityEngine.UI.Text>().gameObject.AddComponent<VersionNumberDetector>();
		new GameObject("BugsnagSessionInfo").AddComponent<BugsnagSessionInfo>();
		var starter = new GameObject("ManagerStarter").AddComponent<Jalbelio.Navigation.ManagerStarter>();
		if (options.TryGetValue("screen", out value))
		{
			starter.screenToStart = (Jalbelio.Navigation.MainScreen)Enum.Parse(typeof(Jalbelio.Navigation.MainScreen), value);
		}

		var clock = Stopwatch.StartNew();
		while (Time.unscaledTime < seconds)
		{
			Player.Frame();
			if (realtime && Time.unscaledTime > clock.Elapsed.TotalSeconds)
			{
				Thread.Sleep(TimeSpan.FromSeconds(Time.unscaledTime - clock.Elapsed.TotalSeconds));
			}
			if (forfeitAt >= 0 && Time.unscaledTime >= forfeitAt)
			{
				var game = UnityEngine.Object.FindObjectOfType<AlraVex.GameModalKlondike>();
				if (game != null) ExecuteEvents.Execute(game.GetComponentInParent<Jalbelio.Modals.ModalViewModel>().closeButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
				forfeitAt = -1f;
			}
			if (pauseAt >= 0 && Time.unscaledTime >= pauseAt)
			{
				Player.Pause(true);
				pauseAt = -1f;
			}
			if (resumeAt >= 0 && pauseAt < 0 && Time.unscaledTime >= resumeAt)
			{
				Player.Pause(false);
				resumeAt = -1f;
			}
			if (textsAt.Count > 0 && Time.unscaledTime >= textsAt.Peek())
			{
				textsAt.Dequeue();
				PrintTexts();
			}
		}
		Debug.Log("Ran " + Time.frameCount + " frames");
	}
}

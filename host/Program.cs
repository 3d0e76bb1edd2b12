// The start: creates the scene's start objects, as Unity would from the first scene, and runs frames.
// Options: --seconds N (default 5), --bundle DEV_CHA1|DEV_SIM1|DEV_TOW1 (the build's module bundle),
// --screen NAME (the first screen, a MainScreen; Tournament by default), --forfeit-at S (the player closes the game),
// --pause-at S and --resume-at S (send OnApplicationPause at those seconds), --realtime true (frames keep
// pace with the real clock, so the game's server has time to answer), --taps "S:PATH;S:PATH" (the player taps, at
// second S, the topmost active object at PATH, a name and optionally child names after '/').
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

public static class Program
{
	public static void Main(string[] args)
	{
		var options = new Dictionary<string, string>();
		for (int i = 0; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];
		string value;
		float seconds = options.TryGetValue("seconds", out value) ? float.Parse(value) : 5f;
		float pauseAt = options.TryGetValue("pause-at", out value) ? float.Parse(value) : -1f;
		float resumeAt = options.TryGetValue("resume-at", out value) ? float.Parse(value) : -1f;
		float forfeitAt = options.TryGetValue("forfeit-at", out value) ? float.Parse(value) : -1f;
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

		var taps = new List<string>(options.TryGetValue("taps", out value) ? value.Split(';') : new string[0]);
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
			while (taps.Count > 0 && Time.unscaledTime >= float.Parse(taps[0].Substring(0, taps[0].IndexOf(':'))))
			{
				Tap(taps[0].Substring(taps[0].IndexOf(':') + 1));
				taps.RemoveAt(0);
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
		}
		Debug.Log("Ran " + Time.frameCount + " frames");
	}

	// A tap as the input module makes it: on the object, or the first of its parents that handles clicks.
	static void Tap(string path)
	{
		string[] names = path.Split(new[] { '/' }, 2);
		Transform[] all = UnityEngine.Object.FindObjectsOfType<Transform>();
		for (int i = all.Length - 1; i >= 0; i--)
		{
			Transform target = all[i].name != names[0] ? null : names.Length == 1 ? all[i] : all[i].Find(names[1]);
			if (target != null && target.gameObject.activeInHierarchy)
			{
				Debug.Log("[Host] tap " + path);
				ExecuteEvents.ExecuteHierarchy(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
				return;
			}
		}
		Debug.Log("[Host] nothing to tap at " + path);
	}
}

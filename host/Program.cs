// The start: creates the scene's start objects, as Unity would from the first scene, and runs frames.
// Options: --seconds N (default 5), --bundle DEV_CHA1|DEV_SIM1|DEV_TOW1 (the build's module bundle),
// --screen NAME (the first screen, a MainScreen; Tournament by default), --forfeit-at S (the player closes the game),
// --pause-at S and --resume-at S (send OnApplicationPause at those seconds), --realtime true (frames keep
// pace with the real clock, so the game's server has time to answer).
// --play S: from S seconds on, the user plays the game's board, a tap a second on the card the hint points at or on the
// draw pile, giving up when stuck; the hint's changes of state are logged. --debug-at S --debug "Menu/Entry;Menu/Entry":
// the debug menu's entries are clicked then. --tap-at S --tap NAME: the object of that name is tapped then.
// --seed N: the engine's random numbers start from N, so the deals repeat.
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
		float playAt = options.TryGetValue("play", out value) ? float.Parse(value) : -1f;
		float debugAt = options.TryGetValue("debug-at", out value) ? float.Parse(value) : -1f;
		float tapAt = options.TryGetValue("tap-at", out value) ? float.Parse(value) : -1f;
		if (options.TryGetValue("seed", out value))
		{
			UnityEngine.Random.InitState(int.Parse(value));
		}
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
		GameObject debugMenu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("DebugMenu/DebugMenu"));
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
			if (playAt >= 0 && Time.unscaledTime >= playAt)
			{
				PlayAsTheUser();
				playAt += 1f;
			}
			if (debugAt >= 0 && Time.unscaledTime >= debugAt)
			{
				OpenDebugMenu(debugMenu, options["debug"]);
				debugAt = -1f;
			}
			else if (debugClicks.Count > 0)
			{
				ClickDebugEntry(debugMenu, debugClicks.Dequeue());
			}
			if (tapAt >= 0 && Time.unscaledTime >= tapAt)
			{
				Tap(GameObject.Find(options["tap"]));
				tapAt = -1f;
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

	static void Tap(GameObject go)
	{
		Debug.Log("[Host] tap " + go.name);
		ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	static AlraVex.SolitaireBoardModel played;
	static HintPowerUp.HintStrategy playedHints;

	/// <summary>
	/// One tap of the user, when no card is in flight: the hint's card, else the draw pile, else the
	/// new-game button.
	/// </summary>
	static void PlayAsTheUser()
	{
		var game = UnityEngine.Object.FindObjectOfType<AlraVex.GameModalKlondike>();
		if (game == null || game.boardViewModel == null || game.boardViewModel.cardModelToViewModel.Count < 52) return;
		AlraVex.SolitaireBoardModel board = game.boardViewModel.getModel();
		if (board != played)
		{
			played = board;
			playedHints = new HintPowerUp.HintStrategy(board);
			string shown = null;
			board.myBus.AddListener<BoardChannel.HintStateEvent>(board, e => {
				if (e.state.ToString() != shown) Debug.Log("[Host] hint " + (shown = e.state.ToString()));
			});
		}
		if (board.IsBoardBusyWithAnimation()) return;
		HintPowerUp.Hint hint = playedHints.getAvailableHint();
		if (hint != null && hint.GetHintType() == HintPowerUp.HintType.CardMove)
			Tap(game.boardViewModel.cardModelToViewModel[hint.GetCard()].gameObject);
		else if (hint != null && hint.GetHintType() != HintPowerUp.HintType.Magic)
			Tap(game.boardViewModel.pileDrawView.gameObject);
		else if (GameObject.Find("NewGameButton") != null)
			Tap(GameObject.Find("NewGameButton"));
	}

	static Queue<string> debugClicks = new Queue<string>();

	/// <summary>
	/// Opens the debug menu with a swipe; each entry, a path of labels, is then clicked a label a
	/// frame, going back to the top after it.
	/// </summary>
	static void OpenDebugMenu(GameObject menu, string entries)
	{
		ExecuteEvents.Execute(menu, new PointerEventData(EventSystem.current) { position = new Vector2(0, 0) }, ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(menu, new PointerEventData(EventSystem.current) { position = new Vector2(-10, 0) }, ExecuteEvents.endDragHandler);
		foreach (string entry in entries.Split(';'))
		{
			string[] labels = entry.Split('/');
			foreach (string label in labels) debugClicks.Enqueue(label);
			if (labels.Length > 1) debugClicks.Enqueue("← Back");
		}
	}

	static void ClickDebugEntry(GameObject menu, string label)
	{
		foreach (UnityEngine.UI.Button button in menu.transform.Find("Panel/Content/Functions").GetComponentsInChildren<UnityEngine.UI.Button>())
		{
			if (button.transform.GetChild(button.transform.childCount - 1).GetComponent<UnityEngine.UI.Text>().text == label)
			{
				Debug.Log("[Host] debug menu " + label);
				ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
				return;
			}
		}
	}
}

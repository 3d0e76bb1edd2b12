// The start: creates the scene's start objects, as Unity would from the first scene, and runs frames.
// Options: --seconds N (default 5), --bundle DEV_CHA1|DEV_SIM1|DEV_TOW1 (the build's module bundle),
// --screen NAME (the first screen, a MainScreen; Tournament by default), --forfeit-at S (the player closes the game),
// --pause-at S and --resume-at S (send OnApplicationPause at those seconds), --realtime true (frames keep
// pace with the real clock, so the game's server has time to answer), --tap NAME@S,... (taps the topmost active object
// at that path, or the one labelled so, at S seconds; NAME=V@S sets that slider to V), --sound-test true (the sound test scene
// instead of the game), --win-at S,... (all the user's cards go to their foundations: a won game),
// --keys KEY@S,... (taps each key, a KeyCode such as Escape, RightArrow, Return or Backspace, at S seconds: pressed
// for one frame, then released),
// --debug-menu-at S (a swipe opens the debug menu at S seconds, --debug-entry A/B then taps those entries, e.g.
// "Various/Send Debug Notification", and the menu's info panel is logged),
// --play S (from S seconds on, the user plays the game's board, a tap a second on the card the hint points at or on the
// draw pile, giving up when stuck; the hint's changes of state are logged), --seed N (the engine's random numbers start
// from N, so the deals repeat).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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
		var taps = new List<string>(options.TryGetValue("tap", out value) ? value.Split(',') : new string[0]);
		var wins = new Queue<float>(options.TryGetValue("win-at", out value) ? value.Split(',').Select(float.Parse) : new float[0]);
		float playAt = options.TryGetValue("play", out value) ? float.Parse(value) : -1f;
		if (options.TryGetValue("seed", out value))
		{
			UnityEngine.Random.InitState(int.Parse(value));
		}
		if (options.TryGetValue("sound-test", out value) && bool.Parse(value))
		{
			// Its scene holds the test screen; the sound manager and player it plays through are made beside it.
			var soundTest = new GameObject("Sound");
			soundTest.AddComponent<SoundManager>();
			soundTest.AddComponent<SoundPlayer>();
			var screen = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("SoundSystemTest/SoundSystemTestScene"))).GetComponent<SoundSystemTestSceneManager>();
			string shown = "";
			while (Time.unscaledTime < seconds)
			{
				Player.Frame();
				Tap(taps);
				string labels = screen.soundEffectsLabel.text + ", " + screen.musicLabel.text + ", " + screen.masterVolumeLabel.text;
				if (!string.IsNullOrEmpty(screen.soundEffectsLabel.text) && labels != shown) Debug.Log("Labels: " + (shown = labels));
			}
			return;
		}
		var keys = new List<string>(options.TryGetValue("keys", out value) ? value.Split(',') : new string[0]);
		KeyCode held = KeyCode.None;
		float debugMenuAt = options.TryGetValue("debug-menu-at", out value) ? float.Parse(value) : -1f;
		string debugEntry = options.TryGetValue("debug-entry", out value) ? value : "";
		if (options.TryGetValue("bundle", out value))
		{
			ConfigManager.ConfigMain.configBundle = (ConfigManager.ConfigBundles)Enum.Parse(typeof(ConfigManager.ConfigBundles), value);
		}

		new GameObject("MHModules").AddComponent<MHModulesStarter>();
		new GameObject("SceneStarter").AddComponent<SceneStarter>();
		new GameObject("ApplicationPause").AddComponent<ApplicationPause>();
		new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
		ConfigManager.LoadGoogleAnalyticsSettingsForCurrentProject(new GameObject("MHManagersTournament").AddComponent<GoogleAnalyticsV4>());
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
			Tap(taps);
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
			if (wins.Count > 0 && Time.unscaledTime >= wins.Peek())
			{
				wins.Dequeue();
				Jalbelio.Events.EventBus.Instance.AddListener<Jalbelio.Events.StickyChannel.ProviderRequestAsync<AlraVex.Game>>(wins, e => PlayAllToFoundations(e.instance.userSolitaireBoardViewModel.getModel()));
				Jalbelio.Events.EventBus.Instance.RemoveAllListeners(wins);
			}
			if (held != KeyCode.None)
			{
				Input.Release(held);
				held = KeyCode.None;
			}
			else if (keys.Count > 0 && Time.unscaledTime >= float.Parse(keys[0].Split('@')[1]))
			{
				held = (KeyCode)Enum.Parse(typeof(KeyCode), keys[0].Split('@')[0]);
				Input.Press(held);
				keys.RemoveAt(0);
			}
			if (debugMenuAt >= 0 && Time.unscaledTime >= debugMenuAt)
			{
				OpenDebugMenu(debugEntry);
				debugMenuAt = -1f;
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
			if (playAt >= 0 && Time.unscaledTime >= playAt)
			{
				PlayAsTheUser();
				playAt += 1f;
			}
			if (textsAt.Count > 0 && Time.unscaledTime >= textsAt.Peek())
			{
				textsAt.Dequeue();
				PrintTexts();
			}
		}
		Debug.Log("Ran " + Time.frameCount + " frames");
	}

	// Each tap that is due is done once, as the input module makes it (on the object, or the first of its parents that
	// handles clicks): on the topmost active object at that path (a name, then child names after '/'), or else on the
	// parent of a label showing it.
	static void Tap(List<string> taps)
	{
		taps.RemoveAll(tap =>
		{
			string[] at = tap.Split('@'), name = at[0].Split('='), names = name[0].Split(new[] { '/' }, 2);
			if (Time.unscaledTime < float.Parse(at[1])) return false;
			GameObject go = null;
			Transform[] all = UnityEngine.Object.FindObjectsOfType<Transform>();
			for (int i = all.Length - 1; i >= 0 && go == null; i--)
			{
				Transform target = all[i].name != names[0] ? null : names.Length == 1 ? all[i] : all[i].Find(names[1]);
				if (target != null && target.gameObject.activeInHierarchy) go = target.gameObject;
			}
			foreach (var label in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>()) if (go == null && label.text == name[0]) go = label.transform.parent.gameObject;
			Debug.Log("Tap " + tap + (go == null ? ": nothing there" : ""));
			if (go != null && name.Length > 1) go.GetComponent<UnityEngine.UI.Slider>().value = float.Parse(name[1]);
			else if (go != null) ExecuteEvents.ExecuteHierarchy(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			return true;
		});
	}

	static void PlayAllToFoundations(AlraVex.SolitaireBoardModel board)
	{
		foreach (var card in board.cardModelToPileModel.Keys.OrderBy(c => c.Value).ToList())
		{
			board.myBus.Publish(new BoardChannel.MoveCardsFromPileToPile(card, board.cardModelToPileModel[card], board.pileFoundations[card.Suit], BoardChannel.MoveCardSource.AUTO_END));
		}
	}

	static void OpenDebugMenu(string entries)
	{
		Transform menu = UnityEngine.Object.FindObjectOfType<DebugMenuFunctionality>().transform;
		ExecuteEvents.Execute(menu.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.beginDragHandler);
		ExecuteEvents.Execute(menu.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
		Player.Frame();
		foreach (string entry in entries.Split('/', StringSplitOptions.RemoveEmptyEntries))
		{
			Text label = Array.Find(menu.Find("Panel/Content/Functions").GetComponentsInChildren<Text>(), t => t.text == entry);
			ExecuteEvents.Execute(label.GetComponentInParent<Button>().gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			Player.Frame();
		}
		Debug.Log("Debug menu info:\n" + menu.Find("Panel/Content/InfoPanel/InfoText").GetComponent<Text>().text);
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
		if (game == null || game.boardViewModel == null || game.boardViewModel.cardModelToViewModel == null || game.boardViewModel.cardModelToViewModel.Count < 52) return;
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
		GameObject target = null;
		if (hint != null && hint.GetHintType() == HintPowerUp.HintType.CardMove)
			target = game.boardViewModel.cardModelToViewModel[hint.GetCard()].gameObject;
		else if (hint != null && hint.GetHintType() != HintPowerUp.HintType.Magic)
			target = game.boardViewModel.pileDrawView.gameObject;
		else
			target = GameObject.Find("NewGameButton");
		if (target != null)
		{
			Debug.Log("[Host] tap " + target.name);
			ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		}
	}
}

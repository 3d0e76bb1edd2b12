/*
 * Checks that game, board, shop and UI events become play and stop requests on the SoundManager's
 * own bus, and that the sound settings gate them. NewSoundPlayer puts a SoundManager and a
 * SoundPlayer on one GameObject and logs each request into played. The test screen and the magic
 * attract loop are checked on top of that log.
 */
using System.Collections.Generic;
using System.Linq;
using AlraVex;
using Jalbelio.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ShopScreenTests;

public class SoundTests : GameTest
{
	/// <summary>
	/// Requests in arrival order: the clip name with " loop" for looping clips, or "stop " plus the
	/// name.
	/// </summary>
	private readonly List<string> played = new List<string>();
	private SoundManager manager;

	private void NewSoundPlayer()
	{
		var sound = new GameObject("Sound");
		manager = sound.AddComponent<SoundManager>();
		sound.AddComponent<SoundPlayer>();
		manager.soundBus.AddListener<SoundChannel.PlayAudioClip>(this, e => played.Add(e.name + (e.loop ? " loop" : "")));
		manager.soundBus.AddListener<SoundChannel.StopAudioClip>(this, e => played.Add("stop " + e.name));
		// Lets both components start before any events are published.
		Run(0.05f);
	}

	[Fact]
	public void GameBoardShopAndUiEventsPlayTheirClipsOnTheSoundManager()
	{
		NewSoundPlayer();
		// A separate bus plays the board; StartGame hands it to the sound side so that events on
		// it are heard.
		var board = new EventBus();
		var draw = new CardPileModel(CardPileType.Deck_Draw);
		var discard = new CardPileModel(CardPileType.Deck_Discard);
		EventBus.Instance.Publish(new GameChannel.StartGame(board, new List<Player>()));
		// Of the three draws published around the 0.25 s wait, the expected list holds only two
		// CardDraw entries.
		board.Publish(new BoardChannel.MoveCardsFromPileToPile(new List<Card>(), draw, discard, BoardChannel.MoveCardSource.PLAYER_INPUT));
		board.Publish(new BoardChannel.MoveCardsFromPileToPile(new List<Card>(), draw, discard, BoardChannel.MoveCardSource.PLAYER_INPUT));
		Run(0.25f);
		board.Publish(new BoardChannel.MoveCardsFromPileToPile(new List<Card>(), draw, discard, BoardChannel.MoveCardSource.PLAYER_INPUT));
		board.Publish(new BoardChannel.ScoreUpdateEvent(1, -1, new Player("You") { isLocalPlayer = true }));
		// Being behind starts the looping attract clip, and StopGame stops it; the canceled
		// purchase plays Error, and this DeckReset adds no entry.
		EventBus.Instance.Publish(new BoardChannel.AnimateBeingBehind(true));
		EventBus.Instance.Publish(new DRADAFEN.IAPChannel.PurchaseEnd(null, DRADAFEN.PurchaseResult.canceled));
		EventBus.Instance.Publish(new SoundChannel.ButtonClickSoundEvent());
		EventBus.Instance.Publish(new GameChannel.StopGame());
		board.Publish(new BoardChannel.DeckReset(BoardChannel.MoveCardSource.PLAYER_INPUT, false));
		Assert.Equal(new[] { "CardDraw", "CardDraw", "LosePoint", "MagicAttractAnimation loop", "Error", "ButtonPush", "stop MagicAttractAnimation" }, played);
		// The ButtonPush request ends on an AudioSource holding the button_push clip.
		Assert.Contains(manager.GetComponents<AudioSource>(), s => s.clip.name == "button_push");

		played.Clear();
		// The countdown is silent for its first 6.2 s, plays one Countdown by 6.3 s, and has
		// played three Countdown entries and CountdownGo by 9.0 s.
		EventBus.Instance.Publish(new TournamentChannel.GameCountdownStarted(TournamentType.Normal));
		Run(6.2f);
		Assert.Empty(played);
		Run(0.1f);
		Assert.Equal(new[] { "Countdown" }, played);
		Run(2.7f);
		Assert.Equal(new[] { "Countdown", "Countdown", "Countdown", "CountdownGo" }, played);

		EventBus.Instance.Publish(new VolumeEventChannel.SoundButtonPressed(VolumeEventChannel.SoundButtonAction.soundOff));
		Assert.False(manager.GetSoundEffectsSetting());
		EventBus.Instance.Publish(new SoundChannel.ButtonClickSoundEvent());
		// Only log lines after CountdownGo are searched, because ButtonPush was played earlier in
		// this test.
		Assert.DoesNotContain("[SoundManager] Play ButtonPush", logs.Skip(logs.LastIndexOf("[SoundManager] Play CountdownGo")));
	}

	[Fact]
	public void TheSoundTestScreenBuildsItsButtonsAndLabels()
	{
		NewSoundPlayer();
		var screen = ((GameObject)Object.Instantiate(Resources.Load("SoundSystemTest/SoundSystemTestScene"))).GetComponent<SoundSystemTestSceneManager>();
		Transform canvas = screen.transform.Find("Canvas");
		Run(0.1f);

		// The canvas holds ten other children, one button per SoundName, and the sequence button,
		// which comes last.
		Assert.Equal(10 + System.Enum.GetValues(typeof(SoundPlayer.SoundName)).Length + 1, canvas.childCount);
		Assert.Equal("Play123Sequence", canvas.GetChild(canvas.childCount - 1).GetComponentInChildren<Text>().text);
		Assert.Equal(new Vector2(-105, -30), canvas.Find("FlipDeck").GetComponent<RectTransform>().anchoredPosition);
		// Toggles flip the current state, so the rounds build on each other: from on/on,
		// ToggleSound and DisableMusic give off/off; EnableSound and ToggleMusic give on/on;
		// DisableSound and EnableMusic give off/on.
		foreach (var (taps, shown) in new[] { ("ToggleSound DisableMusic", "Sound : False Music : False"), ("EnableSound ToggleMusic", "Sound : True Music : True"), ("DisableSound EnableMusic", "Sound : False Music : True") })
		{
			foreach (string button in taps.Split(' '))
				Tap(canvas.Find(button));
			Run(0.05f);
			Assert.Equal(shown, screen.soundEffectsLabel.text + " " + screen.musicLabel.text);
		}
		// The slider updates both the label and the stored master volume setting.
		canvas.Find("MasterVolumeSlider").GetComponent<Slider>().value = 0.5f;
		Run(0.05f);
		Assert.EndsWith(": 0.5", screen.masterVolumeLabel.text);
		Assert.Equal(0.5f, manager.GetMasterVolumeSetting());
		Tap(canvas.GetChild(canvas.childCount - 1));
		Run(9f);
		Assert.Contains("CountdownGo", played);
	}

	[Fact]
	public void WhileTheMagicButtonCallsForAttentionItsAttractSoundLoops()
	{
		// Boots the program for 2 seconds to get a practice match; its first two players are taken
		// as the ones compared.
		Program.Main(new[] { "--seconds", "2" });
		List<Player> players = ((PracticeGameModel)Provided<BaseTournamentManager>().tournamentModel).GetPracticeMatch().players;
		AudioSource attract = Object.FindObjectOfType<SoundManager>().GetComponents<AudioSource>().Single(s => s.clip.name == "MagicAttractAnimation");

		foreach (int score in new[] { 0, 6 })
		{
			players[0].gameData.SetPlayerScore(score);
			players[1].gameData.SetPlayerScore(5);
			players[1].gameData.board.myBus.Publish(new BoardChannel.ScoreUpdateEvent(5, 5, players[1]));
			Run(0.1f);
			// Trailing 0 against 5, the attract clip plays looping; leading 6 against 5, it does
			// not.
			Assert.Equal(score == 0, attract.isPlaying && attract.loop);
		}
	}
}

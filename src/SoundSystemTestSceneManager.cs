/*
 * Manual test harness for the sound system. It builds one button per SoundPlayer.SoundName, plus a
 * countdown button, on the scene's Canvas, and exposes public methods that publish sound, music
 * and master-volume setting events on the global bus. Start waits three frames, subscribes for the
 * SoundManager provider, wires the volume slider and builds the buttons. Update then mirrors the
 * manager's settings into the labels once the manager reference is set.
 */
using System;
using System.Collections;
using Jalbelio.Base;
using Jalbelio.Events;
using UnityEngine;
using UnityEngine.UI;

public class SoundSystemTestSceneManager : MHBehaviour
{
	public Text musicLabel;

	public Text soundEffectsLabel;

	public Text masterVolumeLabel;

	public Slider masterVolumeSlider;

	public Button buttonPrefab;

	private IEventBus soundBus;

	private SoundManager soundManager;

	private void Awake()
	{
		// Turns logging on in Awake, before any Start runs.
		Logger.enabled = true;
	}

	private new IEnumerator Start()
	{
		// Each yield of a plain value waits one frame, so setup runs three frames later.
		yield return true;
		yield return true;
		yield return true;
		base.Start();
		// soundManager is set only from this handler; Update skips the labels while it is null.
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<SoundManager>>(this, (ev) => soundManager = ev.instance);
		if (masterVolumeSlider != null)
		{
			masterVolumeSlider.value = soundManager.GetMasterVolumeSetting();
			masterVolumeSlider.onValueChanged.AddListener(SetMasterVolume);
		}
		LoadButtons();
	}

	private void RegisterSounds()
	{
	}

	public void EnableSound()
	{
		EventBus.Instance.Publish(new SoundChannel.SetSoundEffectsSetting(true));
	}

	public void DisableSound()
	{
		EventBus.Instance.Publish(new SoundChannel.SetSoundEffectsSetting(false));
	}

	public void ToggleSound()
	{
		EventBus.Instance.Publish(new SoundChannel.ToggleSoundEffects());
	}

	public void EnableMusic()
	{
		EventBus.Instance.Publish(new SoundChannel.SetBackgroundMusicSetting(true));
	}

	public void DisableMusic()
	{
		EventBus.Instance.Publish(new SoundChannel.SetBackgroundMusicSetting(false));
	}

	public void ToggleMusic()
	{
		EventBus.Instance.Publish(new SoundChannel.ToggleBackgroundMusic());
	}

	public void SetMasterVolume(float value)
	{
		EventBus.Instance.Publish(new SoundChannel.SetMasterVolumeSetting(value));
	}

	private void Update()
	{
		if (soundManager != null)
		{
			// The bool cast is Unity's check that the label object still exists.
			if ((bool)soundEffectsLabel)
			{
				soundEffectsLabel.text = "Sound : " + soundManager.GetSoundEffectsSetting();
			}

			if ((bool)musicLabel)
			{
				musicLabel.text = "Music : " + soundManager.GetBackgroundMusicSetting();
			}
			if ((bool)masterVolumeLabel)
			{
				masterVolumeLabel.text = "Music : " + soundManager.GetMasterVolumeSetting();
			}
		}
	}

	private void OnDestroy()
	{
		if (masterVolumeSlider != null)
		{
			// Removes every slider listener, including SetMasterVolume added in Start.
			masterVolumeSlider.onValueChanged.RemoveAllListeners();
		}
	}

	private void LoadButtons()
	{
		GameObject canvas = GameObject.Find("Canvas");
		// rowOffset is the vertical offset and columnX the horizontal one. Buttons go down in 30-unit
		// steps; after 14 buttons the column resets and moves 105 units left.
		int rowOffset = 0;
		int columnX = 0;
		int rowNumberLimit = 15;
		int rowNumber = 1;
		// Example: with the 26 names, 14 buttons fill the first column at offsets 0 to 390. The
		// other 12 go in the column at -105 with offsets 0 to 330, and the sequence button lands
		// below them at offset 360.
		foreach (SoundPlayer.SoundName value in Enum.GetValues(typeof(SoundPlayer.SoundName)))
		{
			Button button = UnityEngine.Object.Instantiate(buttonPrefab);
			if (button != null)
			{
				button.gameObject.name = value.ToString();
				// Copied into a per-iteration local so that each button's delegate keeps its own
				// value.
				int nameId = (int)value;
				button.transform.SetParent(canvas.transform, false);
				button.GetComponent<RectTransform>().anchoredPosition = new Vector2(columnX, -rowOffset);
				button.onClick.AddListener(delegate
				{
					PlaySound(nameId);
				});
				button.GetComponentInChildren<Text>().text = value.ToString();
			}
			rowOffset += 30;
			rowNumber++;
			if (rowNumber >= rowNumberLimit)
			{
				rowNumber = 1;
				rowOffset = 0;
				columnX -= 105;
			}
		}
		Button sequenceButton = UnityEngine.Object.Instantiate(buttonPrefab);
		if (sequenceButton != null)
		{
			sequenceButton.transform.SetParent(canvas.transform, false);
			sequenceButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(columnX, -rowOffset);
			sequenceButton.onClick.AddListener(Play123Sequence);
			sequenceButton.GetComponentInChildren<Text>().text = "Play123Sequence";
		}
		rowOffset += 30;
		rowNumber++;
		if (rowNumber >= rowNumberLimit)
		{
			rowNumber = 1;
			rowOffset = 0;
			columnX -= 105;
		}
	}

	private void PlaySound(int sNameId)
	{
	}

	private void Play123Sequence()
	{
		// Uses the Normal type, so a SoundPlayer that receives this event uses its non-practice
		// countdown delay.
		EventBus.Instance.Publish(new TournamentChannel.GameCountdownStarted(TournamentType.Normal));
	}
}

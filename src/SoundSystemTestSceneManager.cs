using System;
using System.Collections;
using Jalbelio.Base;
using Jalbelio.Events;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Test screen: one button per SoundName, plus a countdown button, and live labels for the sound
/// settings.
/// </summary>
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
		Logger.enabled = true;
	}

	/// <summary>
	/// Waits three frames before base.Start so other systems can finish starting first.
	/// </summary>
	private new IEnumerator Start()
	{
		yield return true;
		yield return true;
		yield return true;
		base.Start();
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
			masterVolumeSlider.onValueChanged.RemoveAllListeners();
		}
	}

	private void LoadButtons()
	{
		GameObject gameObject = GameObject.Find("Canvas");
		// num is the vertical offset and num2 the horizontal one. Buttons go down in 30-unit
		// steps; after 14 buttons the column resets and moves 105 units left.
		int num = 0;
		int num2 = 0;
		int num3 = 15;
		int num4 = 1;
		foreach (SoundPlayer.SoundName value in Enum.GetValues(typeof(SoundPlayer.SoundName)))
		{
			Button button = UnityEngine.Object.Instantiate(buttonPrefab);
			if (button != null)
			{
				button.gameObject.name = value.ToString();
				// Copied into a local so each button's closure gets its own id.
				int nameId = (int)value;
				button.transform.SetParent(gameObject.transform, false);
				button.GetComponent<RectTransform>().anchoredPosition = new Vector2(num2, -num);
				button.onClick.AddListener(delegate
				{
					PlaySound(nameId);
				});
				button.GetComponentInChildren<Text>().text = value.ToString();
			}
			num += 30;
			num4++;
			if (num4 >= num3)
			{
				num4 = 1;
				num = 0;
				num2 -= 105;
			}
		}
		Button button2 = UnityEngine.Object.Instantiate(buttonPrefab);
		if (button2 != null)
		{
			button2.transform.SetParent(gameObject.transform, false);
			button2.GetComponent<RectTransform>().anchoredPosition = new Vector2(num2, -num);
			button2.onClick.AddListener(Play123Sequence);
			button2.GetComponentInChildren<Text>().text = "Play123Sequence";
		}
		// Layout update after the last button has no further effect.
		num += 30;
		num4++;
		if (num4 >= num3)
		{
			num4 = 1;
			num = 0;
			num2 -= 105;
		}
	}

	private void PlaySound(int sNameId)
	{
	}

	private void Play123Sequence()
	{
		// Runs the normal tournament countdown through the same event that SoundPlayer listens to.
		EventBus.Instance.Publish(new TournamentChannel.GameCountdownStarted(TournamentType.Normal));
	}
}

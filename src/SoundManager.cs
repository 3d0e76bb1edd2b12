/*
 * Keeps one AudioSource per registered name on this object, created when the name is registered,
 * and plays or stops it when soundBus asks. Awake wires both buses, registers the preset clips,
 * applies the stored master volume and then announces the manager as a sticky provider, so
 * listeners that arrive later still get it. The settings are read from the player prefs at each
 * use, so a change takes effect on the next play. OnDestroy unhooks the manager from both buses.
 */
using System.Collections;
using System.Collections.Generic;
using Jalbelio.Base;
using Jalbelio.Events;
using UnityEngine;

/// <summary>
/// Plays the game's sounds. Clips are registered on soundBus by name and Resources path and played
/// by name, each on its own AudioSource; the sound-effects, music and master-volume settings come
/// from the global bus and are kept in the player prefs.
/// </summary>
public class SoundManager : MHBehaviour
{
	private const string soundEffectsKey = "sound_effects";
	private const string backgroundMusicKey = "background_music";
	private const string masterVolumeKey = "master_volume";

	public IEventBus soundBus = new EventBus();

	/// <summary>
	/// Clips the manager holds from the start under their own names: the sounds SoundPlayer plays by
	/// name only.
	/// </summary>
	public string[] presetClips = { "MagicAttractAnimation", "Popup", "PurchaseSuccessful" };

	/// <summary>
	/// Keyed by registered name; a name is only added once its clip has loaded.
	/// </summary>
	private Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();

	private void Awake()
	{
		soundBus.AddListener<SoundChannel.RegisterSoundClip>(this, AtRegisterSoundClip);
		soundBus.AddListener<SoundChannel.PlayAudioClip>(this, AtPlayAudioClip);
		soundBus.AddListener<SoundChannel.StopAudioClip>(this, AtStopAudioClip);
		foreach (string preset in presetClips)
		{
			// A preset's name is also its Resources path.
			AtRegisterSoundClip(new SoundChannel.RegisterSoundClip(preset, preset));
		}
		EventBus.Instance.AddListener<SoundChannel.SetSoundEffectsSetting>(this, (e) => SetSetting(soundEffectsKey, e.enabled));
		EventBus.Instance.AddListener<SoundChannel.ToggleSoundEffects>(this, (e) => SetSetting(soundEffectsKey, !GetSoundEffectsSetting()));
		EventBus.Instance.AddListener<SoundChannel.SetBackgroundMusicSetting>(this, (e) => SetSetting(backgroundMusicKey, e.enabled));
		EventBus.Instance.AddListener<SoundChannel.ToggleBackgroundMusic>(this, (e) => SetSetting(backgroundMusicKey, !GetBackgroundMusicSetting()));
		EventBus.Instance.AddListener<SoundChannel.SetMasterVolumeSetting>(this, (e) => {
			PlayerPrefs.SetFloat(masterVolumeKey, e.volume);
			AudioListener.volume = e.volume;
		});
		AudioListener.volume = GetMasterVolumeSetting();
		EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<SoundManager>(this));
	}

	private void OnDestroy()
	{
		soundBus.RemoveAllListeners(this);
		EventBus.Instance.RemoveAllListeners(this);
	}

	public bool GetSoundEffectsSetting()
	{
		// Both switches default to on, and the master volume to full, when nothing was saved.
		return PlayerPrefs.GetInt(soundEffectsKey, 1) == 1;
	}

	public bool GetBackgroundMusicSetting()
	{
		return PlayerPrefs.GetInt(backgroundMusicKey, 1) == 1;
	}

	public float GetMasterVolumeSetting()
	{
		return PlayerPrefs.GetFloat(masterVolumeKey, 1f);
	}

	/// <summary>
	/// Turning sound effects off stops the ones playing.
	/// </summary>
	private void SetSetting(string key, bool enabled)
	{
		PlayerPrefs.SetInt(key, enabled ? 1 : 0);
		// Only the sound-effects switch stops sources, and it stops every registered one.
		if (key == soundEffectsKey && !enabled)
		{
			foreach (AudioSource source in sources.Values)
			{
				source.Stop();
			}
		}
	}

	private void AtRegisterSoundClip(SoundChannel.RegisterSoundClip e)
	{
		// The first registration of a name wins; a later one with another path is ignored.
		if (sources.ContainsKey(e.name))
		{
			return;
		}
		AudioClip clip = Resources.Load<AudioClip>(e.path);
		if (clip == null)
		{
			Logger.Warn("SoundManager: no clip at " + e.path);
			// Nothing is stored, so a later play of this name logs that it is not registered.
			return;
		}
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = clip;
		sources[e.name] = source;
	}

	private void AtPlayAudioClip(SoundChannel.PlayAudioClip e)
	{
		// The switch is checked when the request arrives, before any delay.
		if (!GetSoundEffectsSetting())
		{
			return;
		}
		if (!sources.ContainsKey(e.name))
		{
			Logger.Warn("SoundManager: sound " + e.name + " is not registered");
			return;
		}
		StartCoroutine(PlayAfter(sources[e.name], e));
	}

	private IEnumerator PlayAfter(AudioSource source, SoundChannel.PlayAudioClip e)
	{
		if (e.delay > 0)
		{
			yield return new WaitForSeconds(e.delay);
		}
		// Volume and loop stay on the shared source until the next play of the same name sets them
		// again.
		source.volume = e.volume;
		source.loop = e.loop;
		source.Play();
		Log("SoundManager", "Play " + e.name + (e.loop ? " looping" : ""));
	}

	private void AtStopAudioClip(SoundChannel.StopAudioClip e)
	{
		if (sources.ContainsKey(e.name))
		{
			sources[e.name].Stop();
		}
	}
}

namespace Jalbelio.Events
{
	/// <summary>
	/// Sound requests: clips on the sound manager's bus, settings and button clicks on the global bus.
	/// </summary>
	public class SoundChannel : GameEvent
	{
		public class ButtonClickSoundEvent : SoundChannel {}

		/// <summary>
		/// The clip at the Resources path plays under the name; registering a name again keeps the first clip.
		/// </summary>
		public class RegisterSoundClip : SoundChannel
		{
			public string name;
			public string path;

			public RegisterSoundClip(string name, string path)
			{
				this.name = name;
				this.path = path;
			}
		}

		public class PlayAudioClip : SoundChannel
		{
			public string name;
			public float volume;
			public bool loop;
			public float delay;

			public PlayAudioClip(string name, float volume, bool loop, float delay)
			{
				this.name = name;
				this.volume = volume;
				this.loop = loop;
				this.delay = delay;
			}
		}

		public class StopAudioClip : SoundChannel
		{
			public string name;

			public StopAudioClip(string name)
			{
				this.name = name;
			}
		}

		public class SetSoundEffectsSetting : SoundChannel
		{
			public bool enabled;

			public SetSoundEffectsSetting(bool enabled)
			{
				this.enabled = enabled;
			}
		}

		public class ToggleSoundEffects : SoundChannel {}

		public class SetBackgroundMusicSetting : SoundChannel
		{
			public bool enabled;

			public SetBackgroundMusicSetting(bool enabled)
			{
				this.enabled = enabled;
			}
		}

		public class ToggleBackgroundMusic : SoundChannel {}

		public class SetMasterVolumeSetting : SoundChannel
		{
			public float volume;

			public SetMasterVolumeSetting(float volume)
			{
				this.volume = volume;
			}
		}
	}
}

/*
 * A press carries which state it asks for, soundOn or soundOff, as an enum rather than a bool.
 */
namespace Jalbelio.Events
{
	/// <summary>
	/// The volume button's presses.
	/// </summary>
	public class VolumeEventChannel : GameEvent
	{
		public enum SoundButtonAction { soundOn, soundOff }

		public class SoundButtonPressed : VolumeEventChannel
		{
			public SoundButtonAction soundActionType;

			public SoundButtonPressed(SoundButtonAction soundActionType)
			{
				this.soundActionType = soundActionType;
			}
		}
	}
}

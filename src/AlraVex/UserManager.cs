using DRADAFEN;
using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// The user of this device: the local player and the paying status kept in player prefs.
	/// </summary>
	public class UserManager : MHModel
	{
		public const string payingStatusKey = "ppKeyPayingStatus";

		public Player userPlayer;

		public UserManager()
		{
			userPlayer = new Player("You");
			userPlayer.isLocalPlayer = true;

			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<UserManager>(this));
		}

		/// <summary>
		/// A change is stored and announced with PayingStatusPropertyUpdate; setting the same value
		/// does nothing.
		/// </summary>
		public PayingStatus UserPayingStatus
		{
			get { return GetLocalDataPayingStatus(); }
			set
			{
				if (value == GetLocalDataPayingStatus())
				{
					return;
				}
				MHPlayerPrefs.SetPref(PrefType.INT, payingStatusKey, (int)value);
				Log("Paying status is now " + value);
				EventBus.Instance.Publish(new PlayerPropertiesChannel.PayingStatusPropertyUpdate(value));
			}
		}

		/// <summary>
		/// The status stored on this device; nonPayer until a purchase or the player document says
		/// otherwise.
		/// </summary>
		public PayingStatus GetLocalDataPayingStatus()
		{
			return (PayingStatus)(int)MHPlayerPrefs.GetPref(PrefType.INT, payingStatusKey, (int)PayingStatus.nonPayer);
		}
	}
}

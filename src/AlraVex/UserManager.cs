using System.Collections;
using DRADAFEN;
using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// The user of this device: the local player, and the paying status and the time of the first
	/// start kept in player prefs.
	/// </summary>
	public class UserManager : MHModel
	{
		public const string payingStatusKey = "ppKeyPayingStatus";
		public const string firstStartKey = "ppKeyFirstStart";

		public Player userPlayer;

		public UserManager()
		{
			userPlayer = new Player("You");
			userPlayer.isLocalPlayer = true;
			if ((int)MHPlayerPrefs.GetPref(PrefType.INT, firstStartKey, 0) == 0)
			{
				MHPlayerPrefs.SetPref(PrefType.INT, firstStartKey, DateTimeUtil.GetUnixTimestamp());
			}
			EventBus.Instance.AddListener<DebugChannel.EnabledMenu>(this, e => EventBus.Instance.Publish(new DebugChannel.Lifetime(GetLifetimeDays())));
			mono.StartCoroutine(PublishLifetimeAtStart());

			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<UserManager>(this));
		}

		/// <summary>
		/// Whole days since the user's first start.
		/// </summary>
		private int GetLifetimeDays()
		{
			return (DateTimeUtil.GetUnixTimestamp() - (int)MHPlayerPrefs.GetPref(PrefType.INT, firstStartKey, 0)) / (60 * 60 * 24);
		}

		/// <summary>
		/// Waits a frame, so that the scene's objects have started and listen.
		/// </summary>
		private IEnumerator PublishLifetimeAtStart()
		{
			yield return null;
			int lifetimeDays = GetLifetimeDays();
			EventBus.Instance.Publish(new PlayerPropertiesChannel.UserLifetimePropertyUpdate(lifetimeDays));
			EventBus.Instance.Publish(new DebugChannel.Lifetime(lifetimeDays));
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

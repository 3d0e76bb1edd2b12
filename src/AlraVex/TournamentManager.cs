using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// The classic tournament's manager. The local player is the user's player.
	/// </summary>
	public class TournamentManager : BaseTournamentManager
	{
		protected Player localPlayer;

		public TournamentManager() : base()
		{
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<UserManager>>(this, (e) => {
				localPlayer = e.instance.userPlayer;
			});
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<BaseTournamentManager>(this));
		}

		public Player GetLocalPlayer()
		{
			return localPlayer;
		}
	}
}

using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// Counts the user's finished tournaments, of any mode, in the player prefs.
	/// </summary>
	public class StatsManager : MHModel
	{
		public const string tournamentsPlayedKey = "ppKeyTournamentsPlayed";

		public StatsManager()
		{
			EventBus.Instance.AddListener<TournamentChannel.TournamentEnded>(this, AtTournamentEnded);
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<StatsManager>(this));
		}

		public int GetTournamentsPlayed()
		{
			return (int)MHPlayerPrefs.GetPref(PrefType.INT, tournamentsPlayedKey, 0);
		}

		private void AtTournamentEnded(TournamentChannel.TournamentEnded e)
		{
			MHPlayerPrefs.SetPref(PrefType.INT, tournamentsPlayedKey, GetTournamentsPlayed() + 1);
		}
	}
}

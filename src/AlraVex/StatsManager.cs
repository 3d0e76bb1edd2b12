/*
 * Keeps three running counts in the player prefs: games finished, tournaments ended and
 * tournaments the user won. Each event adds one to its count. After every update, and whenever the
 * debug menu is enabled, all three counts are republished. The constructor offers itself as the
 * StatsManager provider.
 */
using Jalbelio.Base;
using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// Counts the user's finished games and tournaments, of any mode, and the tournaments won, in
	/// the player prefs.
	/// </summary>
	public class StatsManager : MHModel
	{
		public const string tournamentsPlayedKey = "ppKeyTournamentsPlayed";
		public const string tournamentsWonKey = "ppKeyTournamentsWon";
		public const string gamesPlayedKey = "ppKeyGamesPlayed";

		public StatsManager()
		{
			EventBus.Instance.AddListener<TournamentChannel.TournamentEnded>(this, AtTournamentEnded);
			EventBus.Instance.AddListener<GameChannel.TheGameHasFinished>(this, AtGameFinished);
			EventBus.Instance.AddListener<DebugChannel.EnabledMenu>(this, e => PublishDebugInfo());
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<StatsManager>(this));
		}

		public int GetTournamentsPlayed()
		{
			return Get(tournamentsPlayedKey);
		}

		/// <summary>
		/// A missing key reads as 0, so the first finished game stores 1.
		/// </summary>
		private int Get(string key)
		{
			return (int)MHPlayerPrefs.GetPref(PrefType.INT, key, 0);
		}

		/// <summary>
		/// Every ended tournament counts as played, and only one the user won also raises the wins
		/// count, so wins stay at or below played when both start at 0.
		/// </summary>
		private void AtTournamentEnded(TournamentChannel.TournamentEnded e)
		{
			MHPlayerPrefs.SetPref(PrefType.INT, tournamentsPlayedKey, GetTournamentsPlayed() + 1);
			if (e.userWon)
			{
				MHPlayerPrefs.SetPref(PrefType.INT, tournamentsWonKey, Get(tournamentsWonKey) + 1);
			}
			PublishDebugInfo();
		}

		private void AtGameFinished(GameChannel.TheGameHasFinished e)
		{
			MHPlayerPrefs.SetPref(PrefType.INT, gamesPlayedKey, Get(gamesPlayedKey) + 1);
			PublishDebugInfo();
		}

		/// <summary>
		/// The debug menu's info panel shows the counts.
		/// </summary>
		private void PublishDebugInfo()
		{
			EventBus.Instance.Publish(new DebugChannel.NumPlayedGames(Get(gamesPlayedKey)));
			EventBus.Instance.Publish(new DebugChannel.TournamentWins(Get(tournamentsWonKey)));
			EventBus.Instance.Publish(new DebugChannel.TournamentsPlayed(GetTournamentsPlayed()));
		}
	}
}

using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// Base of each tournament mode's manager; the running one is provided as
	/// ProviderRequestAsync of BaseTournamentManager.
	/// </summary>
	public abstract class BaseTournamentManager : MHModel
	{
		/// <summary>
		/// The tournament being played, null before the first start.
		/// </summary>
		public ITournament tournamentModel { get; protected set; }

		/// <summary>
		/// The result of the last finished game, null while a game is played.
		/// </summary>
		public abstract IEndGameResult GetGameResult();
	}
}

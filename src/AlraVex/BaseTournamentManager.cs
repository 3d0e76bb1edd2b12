using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// Base of each tournament mode's manager; the running one is provided as
	/// ProviderRequestAsync of BaseTournamentManager.
	/// </summary>
	public class BaseTournamentManager : MHModel
	{
	}
}

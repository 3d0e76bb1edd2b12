namespace Jalbelio.Navigation
{
	/// <summary>
	/// The screens the app can start on; ConfigMain's default_screen_to_start gives one by number.
	/// </summary>
	public enum MainScreen
	{
		Tournament,
		ZeroMagicShopModal,
		TournamentCooldownModal,
		TournamentWinModal,
		FacebookExampleModal,
		GameResultsModal,
		TournamentNoTree,
		PracticeGame
	}
}

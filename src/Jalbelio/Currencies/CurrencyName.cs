namespace Jalbelio.Currencies
{
	/// <summary>
	/// The currencies of the game, each also named by a Currency type's GetCurrencyType.
	/// </summary>
	public enum CurrencyName
	{
		None,
		Magic,
		InGameTime,
		TournamentWithoutCooldown,
		Coins,
		Diamonds
	}
}

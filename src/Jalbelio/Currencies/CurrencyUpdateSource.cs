namespace Jalbelio.Currencies
{
	/// <summary>
	/// Why a balance changed: the first grant, the shop, a game, a cleared cooldown or a debug command.
	/// </summary>
	public enum CurrencyUpdateSource
	{
		StartingAmount,
		Shop,
		InGame,
		ClearCooldown,
		Debug
	}
}

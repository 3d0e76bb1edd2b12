namespace DRADAFEN
{
	/// <summary>
	/// What the user has paid so far, in rising order (code compares them by value); any stands for
	/// every status, or for none known.
	/// </summary>
	public enum PayingStatus
	{
		nonPayer,
		regular,
		dolphin,
		any
	}
}

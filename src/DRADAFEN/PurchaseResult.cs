namespace DRADAFEN
{
	/// <summary>
	/// How a purchase ended. ok and succeeded are other names of success.
	/// </summary>
	public enum PurchaseResult
	{
		success,
		skippedFlow,
		failed,
		canceled,
		notValid,
		ok = success,
		succeeded = success
	}
}

namespace Jalbelio.BoardMessages
{
	/// <summary>
	/// A set of rules for the messages shown over a board, chosen by BoardMessagesMHModule.
	/// </summary>
	public interface IBoardMessagesConditions
	{
	}
}

namespace Jalbelio.BoardMessages
{
	/// <summary>
	/// The default rules; hasSounds says whether the messages play their sounds.
	/// </summary>
	public class DefaultBoardMessagesConditions : IBoardMessagesConditions
	{
		public bool hasSounds;

		public DefaultBoardMessagesConditions(bool hasSounds)
		{
			this.hasSounds = hasSounds;
		}
	}
}

using Jalbelio.Events;

namespace Jalbelio.BoardMessages
{
	/// <summary>
	/// Messages shown over a board, on the board's bus.
	/// </summary>
	public class BoardMessagesChannel : GameEvent
	{
		/// <summary>
		/// The id names the message and its sound.
		/// </summary>
		public class ShowMessage : BoardMessagesChannel
		{
			public string messageId;

			public ShowMessage(string messageId)
			{
				this.messageId = messageId;
			}
		}
	}
}

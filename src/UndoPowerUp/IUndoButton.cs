using Jalbelio.Events;

namespace UndoPowerUp
{
	/// <summary>
	/// The undo power-up's button, bound to the board whose moves it takes back.
	/// </summary>
	public interface IUndoButton
	{
		void AttachToBoardBus(IEventBus bus);
	}
}

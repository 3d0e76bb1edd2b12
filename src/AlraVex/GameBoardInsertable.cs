using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// A part of the game modal that the board binds to itself; each nested kind marks the button of
	/// one power-up.
	/// </summary>
	public class GameBoardInsertable : Insertable
	{
		public class UseHint : GameBoardInsertable {}
		public class UseMagic : GameBoardInsertable {}
		public class UseUndo : GameBoardInsertable {}
		public class BuyMagic : GameBoardInsertable {}
	}
}

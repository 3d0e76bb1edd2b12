using AlraVex;
using Jalbelio.Events;

namespace Jalbelio.VersusSolitaire
{
	/// <summary>
	/// A local versus game on one device, one player's board at the bottom and one at the top.
	/// </summary>
	public class GameVersusChannel : GameEvent
	{
		public class StartGame : GameVersusChannel
		{
			public Player user_bottom;
			public Player user_top;

			public StartGame(Player user_bottom, Player user_top)
			{
				this.user_bottom = user_bottom;
				this.user_top = user_top;
			}
		}
	}
}

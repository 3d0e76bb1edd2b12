using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// Moves the player's real level (the one kept in the player document, without the device's
	/// modifier) after a game: one up for a win, halved for a loss. The new level goes to the
	/// document as the AI level.
	/// </summary>
	public static class PlayerAILevelHelper
	{
		public static void UpdatePlayerRealLevelAtWon(Player player)
		{
			SetRealLevel(player, player.GetLevel(false) + 1);
		}

		/// <summary>
		/// Level 5 becomes 2.
		/// </summary>
		public static void UpdatePlayerRealLevelAtLose_Divide(Player player)
		{
			SetRealLevel(player, player.GetLevel(false) / 2);
		}

		private static void SetRealLevel(Player player, int level)
		{
			player.SetLevel(level, true);
			EventBus.Instance.Publish(new PlayerPropertiesChannel.AiLevelPropertyUpdate(level));
		}
	}
}

/*
 * Each event carries one new value, set through its constructor; none of them holds the previous
 * value.
 */
namespace Jalbelio.Events
{
	/// <summary>
	/// Changes to the user's properties.
	/// </summary>
	public class PlayerPropertiesChannel : GameEvent
	{
		public class PayingStatusPropertyUpdate : PlayerPropertiesChannel
		{
			public DRADAFEN.PayingStatus newValue;

			public PayingStatusPropertyUpdate(DRADAFEN.PayingStatus newValue)
			{
				this.newValue = newValue;
			}
		}

		public class AiLevelPropertyUpdate : PlayerPropertiesChannel
		{
			public int aiLevel;

			public AiLevelPropertyUpdate(int aiLevel)
			{
				this.aiLevel = aiLevel;
			}
		}

		/// <summary>
		/// Tower data to keep in the player document under documentKey.
		/// </summary>
		public class TowerServerDataUpdated : PlayerPropertiesChannel
		{
			public string documentKey;
			/// <summary>
			/// A SimpleJSON node is an object held by reference, so changing it after publishing
			/// changes what listeners read.
			/// </summary>
			public SimpleJSON.JSONNode data;

			public TowerServerDataUpdated(string documentKey, SimpleJSON.JSONNode data)
			{
				this.documentKey = documentKey;
				this.data = data;
			}
		}

		public class FacebookIdPropertyUpdate : PlayerPropertiesChannel
		{
			public string facebookId;

			public FacebookIdPropertyUpdate(string facebookId)
			{
				this.facebookId = facebookId;
			}
		}

		public class UserLifetimePropertyUpdate : PlayerPropertiesChannel
		{
			public int lifetimeDays;

			public UserLifetimePropertyUpdate(int lifetimeDays)
			{
				this.lifetimeDays = lifetimeDays;
			}
		}
	}
}

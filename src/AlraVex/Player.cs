using Jalbelio.Events;

namespace AlraVex
{
	/// <summary>
	/// A player of a game (the local user, an opponent, or a leaderboard row's stand-in) with the
	/// profile its views show, its own bus and the data of its current game.
	/// </summary>
	public class Player
	{
		public string name { get; private set; }
		public bool isLocalPlayer;
		public bool isLdbPlayer;
		// Below zero until an avatar picture is picked for the player.
		public int defaultPictureAvatarIndex = -1;
		// Added to the level while this device adjusts how hard the player's opponents are.
		public int levelModifier;

		public IEventBus myBus { get; private set; }
		public PlayerGameData gameData { get; private set; }

		protected int level;
		protected string facebookId;
		protected int country;
		protected string photoPath;

		public Player(string name)
		{
			this.name = name;
			myBus = new EventBus();
			gameData = new PlayerGameData();
		}

		/// <summary>
		/// The level that sets how strong the player's opponents are; without the modifier it is
		/// the level kept in the player document.
		/// </summary>
		public int GetLevel(bool withModifier = true)
		{
			return withModifier ? level + levelModifier : level;
		}

		/// <summary>
		/// With notify, the change is told on the player's own bus as the "level" property.
		/// </summary>
		public void SetLevel(int level, bool notify)
		{
			this.level = level;
			if (notify)
			{
				myBus.Publish(new PrivateChannel.PropertyUpdate<int>("level", level));
			}
		}

		public string GetFirstName()
		{
			return name.Split(' ')[0];
		}

		public bool HasFacebookId()
		{
			return !string.IsNullOrEmpty(facebookId);
		}

		public string GetFacebookId()
		{
			return facebookId;
		}

		public void SetFacebookId(string facebookId)
		{
			this.facebookId = facebookId;
		}

		public void SetCountry(int country)
		{
			this.country = country;
		}

		public void SetPhotoPath(string photoPath)
		{
			this.photoPath = photoPath;
		}

		/// <summary>
		/// The player's name, as the winner popup logs it.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}

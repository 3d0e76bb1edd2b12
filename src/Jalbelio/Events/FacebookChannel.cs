namespace Jalbelio.Events
{
	/// <summary>
	/// The player's Facebook session on the global bus.
	/// </summary>
	public class FacebookChannel : GameEvent
	{
		/// <summary>
		/// Published once the SDK has started; connected when a player is logged in.
		/// </summary>
		public class SessionStart : FacebookChannel
		{
			public bool connected;

			public SessionStart(bool connected)
			{
				this.connected = connected;
			}
		}

		public class LoginUserData : FacebookChannel
		{
			public FacebookUserData user;

			public LoginUserData(FacebookUserData user)
			{
				this.user = user;
			}
		}

		public class LoginFailed : FacebookChannel {}

		public class Logout : FacebookChannel {}
	}
}

using Facebook.Unity;
using Jalbelio.Base;
using Jalbelio.Events;

/// <summary>
/// The player's Facebook session: provided to whoever asks, it announces the session's start;
/// userData is there only while a player is logged in.
/// </summary>
public class FacebookManager : MHModel
{
	public FacebookUserData userData { get; private set; }

	public FacebookManager()
	{
		EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<FacebookManager>(this));
		EventBus.Instance.Publish(new FacebookChannel.SessionStart(FB.IsLoggedIn));
	}

	public bool isLoggedInAndHasData()
	{
		return FB.IsLoggedIn && userData != null;
	}

	public static string BuildAvatarFacebookUrl(string fbid)
	{
		return "https://graph.facebook.com/" + fbid + "/picture?type=square";
	}
}

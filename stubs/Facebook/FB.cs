// Stand-in for the Facebook SDK's entry point (Facebook.Unity.FB): nobody is ever logged in.
namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsLoggedIn
		{
			get { return false; }
		}
	}
}

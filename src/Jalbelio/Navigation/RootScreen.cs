namespace Jalbelio.Navigation
{
	/// <summary>
	/// The screen navigation starts from; ResetStack opens it again.
	/// </summary>
	public class RootScreen : MHScreen
	{
		public RootScreen(bool isMeta) : base(isMeta)
		{
		}
	}
}

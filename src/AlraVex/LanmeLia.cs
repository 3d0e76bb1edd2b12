using Jalbelio.Base;

namespace AlraVex
{
	/// <summary>
	/// Base of the board view models: a component whose log lines may come in several parts.
	/// </summary>
	public abstract class LanmeLia : MHBehaviour
	{
		public void Log(string tag, params string[] what)
		{
			base.Log(tag, string.Join(" ", what));
		}
	}
}

namespace Jalbelio.Framework.FTUE
{
	/// <summary>
	/// How far the player got in each first-time experience.
	/// </summary>
	public interface IFtueStorage
	{
		bool HasFinished(string ftue);
		void SetStepFor(int step, string ftue);
	}
}

using Jalbelio.Base;
using Jalbelio.Events;

namespace Jalbelio.Framework.FTUE
{
	/// <summary>
	/// Keeps the FTUE steps in the player prefs; an FTUE has finished from step 2 on (the practice
	/// game sets "main" to 2 when it starts).
	/// </summary>
	public class FtueStorageDefaultMobile : MHModel, IFtueStorage
	{
		public const int finishedStep = 2;

		public FtueStorageDefaultMobile()
		{
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<IFtueStorage>(this));
		}

		public bool HasFinished(string ftue)
		{
			return (int)MHPlayerPrefs.GetPref(PrefType.INT, "ftue_step_" + ftue, 0) >= finishedStep;
		}

		public void SetStepFor(int step, string ftue)
		{
			MHPlayerPrefs.SetPref(PrefType.INT, "ftue_step_" + ftue, step);
		}
	}
}

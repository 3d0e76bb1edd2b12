using Jalbelio.Base;
using Jalbelio.Events;

namespace Jalbelio.Framework.FTUE
{
	/// <summary>
	/// Keeps the FTUE steps in the player prefs. An FTUE has finished from step 3 on: the practice
	/// game sets "main" to 2 while it is played (and replayed after a draw), its end moves it on.
	/// </summary>
	public class FtueStorageDefaultMobile : MHModel, IFtueStorage
	{
		public const int finishedStep = 3;

		public FtueStorageDefaultMobile()
		{
			EventBus.Instance.AddListener<DebugChannel.EnabledMenu>(this, e => PublishDebugStep("main"));
			EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<IFtueStorage>(this));
		}

		public bool HasFinished(string ftue)
		{
			return (int)MHPlayerPrefs.GetPref(PrefType.INT, "ftue_step_" + ftue, 0) >= finishedStep;
		}

		public void SetStepFor(int step, string ftue)
		{
			MHPlayerPrefs.SetPref(PrefType.INT, "ftue_step_" + ftue, step);
			PublishDebugStep(ftue);
		}

		/// <summary>
		/// The debug menu's info panel shows the FTUE's name and step.
		/// </summary>
		private void PublishDebugStep(string ftue)
		{
			EventBus.Instance.Publish(new DebugChannel.FTUEStep(ftue + " " + MHPlayerPrefs.GetPref(PrefType.INT, "ftue_step_" + ftue, 0)));
		}
	}
}

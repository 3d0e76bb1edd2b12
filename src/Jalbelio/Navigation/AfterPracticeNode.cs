using Jalbelio.Events;
using Jalbelio.Framework.FTUE;
using AlraVex;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// After a practice game that was decided (a draw replays it) the first-time experience is
	/// finished. Not valid: the screen after the practice has no view in this project.
	/// </summary>
	public class AfterPracticeNode : Node
	{
		BaseTournamentManager tm;
		IFtueStorage sm;

		public AfterPracticeNode()
		{
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, ev => tm = ev.instance);
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<IFtueStorage>>(this, ev => sm = ev.instance);
		}

		public override bool IsValid(object args)
		{
			IEndGameResult result = args as IEndGameResult;
			if (tm != null && tm.tournamentModel is PracticeGameModel && result != null && result.GetResult() != ResultType.Draw)
			{
				sm.SetStepFor(FtueStorageDefaultMobile.finishedStep, "main");
			}
			return false;
		}

		public override void Attach(MHScreen screen, object args)
		{
		}

		public override void Deattach(MHScreen screen, object args)
		{
		}

		public override string GetFeatureSlug()
		{
			return "AfterPractice";
		}
	}
}

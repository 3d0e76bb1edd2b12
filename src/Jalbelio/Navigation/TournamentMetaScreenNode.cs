using Jalbelio.Events;
using Jalbelio.SinglePlayer;
using Jalbelio.Tower;
using AlraVex;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// The tournament flow without a tree: before its round screen it starts the build's mode, a
	/// new single-player tournament or the tower's next round (the classic tournament deals its
	/// rounds in GameNode).
	/// </summary>
	public class TournamentMetaScreenNode : Node
	{
		BaseTournamentManager tm;
		ShuffleManager shuffleManager;

		public TournamentMetaScreenNode()
		{
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, ev => tm = ev.instance);
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<ShuffleManager>>(this, ev => shuffleManager = ev.instance);
		}

		public override bool IsValid(object args)
		{
			return true;
		}

		public override void Attach(MHScreen screen, object args)
		{
			if (tm is SinglePlayerTournamentManager)
			{
				((SinglePlayerTournamentManager)tm).StartTournament(shuffleManager);
			}
			else if (tm is TowerTournamentManager)
			{
				((TowerTournamentManager)tm).StartTournamentOrNextRound(shuffleManager);
			}
		}

		public override void Deattach(MHScreen screen, object args)
		{
		}

		public override string GetFeatureSlug()
		{
			return "TournamentNoTree";
		}
	}
}

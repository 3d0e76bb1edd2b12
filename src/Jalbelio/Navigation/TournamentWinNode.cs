/*
 * Shows the winner popup as a modal built from the VersusSolitaire feature's WinLocalTournament
 * prefab; Deattach does nothing because the modal's own lifecycle ends the screen.
 */
using Jalbelio.Events;
using AlraVex;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// Shows the tournament winner popup, valid only while a finished tournament has a winner.
	/// </summary>
	public class TournamentWinNode : Node
	{
		VersusTournamentManager tm;

		public TournamentWinNode()
		{
			// A provided manager of any other type is stored as null, so IsValid then returns
			// false and the popup is skipped.
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, ev => tm = ev.instance as VersusTournamentManager);
		}

		public override bool IsValid(object args)
		{
			TournamentModel tournament = tm == null ? null : tm.versusTournament;
			return tournament != null && tournament.IsFinishedWithFinalePlayed() && tournament.GetTournamentWinner() != null;
		}

		public override void Attach(MHScreen screen, object args)
		{
			AttachModalWithCallback(GetResourceSlug("WinLocalTournament"), screen);
		}

		public override void Deattach(MHScreen screen, object args)
		{
		}

		public override string GetFeatureSlug()
		{
			return "VersusSolitaire";
		}
	}
}

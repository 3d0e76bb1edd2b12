using Jalbelio.Events;
using Jalbelio.MHResources;
using Jalbelio.Currencies;
using AlraVex;
using static AlraVex.MHNavigationChannel;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// Plays a tournament round in the game modal, as PracticeGameNode plays the practice round. The
	/// classic tournament deals its round here; the other modes were started by the no-tree flow's
	/// node. At the round's end the flow that follows (the next round or tournament) is queued and
	/// the game-end flow opens with the result.
	/// </summary>
	public class GameNode : Node
	{
		BaseTournamentManager tm;

		public GameNode()
		{
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, ev => tm = ev.instance);
		}

		public override bool IsValid(object args)
		{
			if (tm is TournamentManager)
			{
				((TournamentManager)tm).StartTournamentOrNextRound();
			}
			return tm != null;
		}

		public override void Attach(MHScreen screen, object args)
		{
			// Unlike the practice, the modal leaves with its transition: the tournament manager is
			// still handling the result when the round ends, so the next round must not start then.
			destroyModalImmediatelyAtDetach = true;
			eventBus.AddListener<NavigationChannelTournament.TournamentRoundEnd>(this, AtRoundEnd);
			AttachModalWithCallback(new FeatureSkinElementSlugs("GameModal", "GameModal", null), screen);
			eventBus.Publish(new NavigationChannel.Open(new GameStartMetaScreen()));
		}

		public override void Deattach(MHScreen screen, object args)
		{
			eventBus.RemoveListener<NavigationChannelTournament.TournamentRoundEnd>(this, AtRoundEnd);
		}

		public override void Resume(object args)
		{
			eventBus.Publish(new GameChannel.GameModalResumed());
		}

		private void AtRoundEnd(NavigationChannelTournament.TournamentRoundEnd e)
		{
			eventBus.RemoveListener<NavigationChannelTournament.TournamentRoundEnd>(this, AtRoundEnd);
			MHScreen next = NextFlow(e.gameResult);
			eventBus.Publish(new NavigationChannel.Continue(next));
			// A won tournament shows its winner before the next one.
			if (next is AfterWinTournamentMetaScreen) eventBus.Publish(new NavigationChannel.Continue(new TournamentAfterMetaScreen()));
			eventBus.Publish(new NavigationChannel.Open(new GameEndMetaScreen(), e.gameResult));
			eventBus.Publish(new NavigationChannel.Close(screen));
			eventBus.Publish(new CurrenciesChannel.CheckAvailableCurrency<Currency.Magic>());
		}

		/// <summary>
		/// A classic tournament goes on to its next round, or after its end to a new one (a lost
		/// one waits out its cooldown first); the modes without a tree start their next game.
		/// </summary>
		private MHScreen NextFlow(IEndGameResult result)
		{
			TournamentManager classic = tm as TournamentManager;
			if (classic == null)
			{
				return new TournamentNoTreeMetaScreen();
			}
			if (!classic.versusTournament.IsFinishedWithFinalePlayed())
			{
				return new TournamentMetaScreen();
			}
			return result.IsAnyWin() ? (MHScreen)new AfterWinTournamentMetaScreen() : new AfterLoseTournamentMetaScreen();
		}

		public override string GetFeatureSlug()
		{
			return "tournament_game";
		}
	}
}

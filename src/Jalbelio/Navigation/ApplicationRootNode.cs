using Jalbelio.Events;
using AlraVex;
using static AlraVex.MHNavigationChannel;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// The root of navigation: it stays at the bottom of the stack and opens the build's start flow,
	/// again after each ResetStack. The classic build's start flow runs the splash, the screens
	/// before the tournament (which need the classic tournament: the practice game, the cooldown)
	/// and the tournament; a build without a tree shows the splash, then its tournament flow.
	/// </summary>
	public class ApplicationRootNode : Node
	{
		BaseTournamentManager tm;

		public ApplicationRootNode()
		{
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<BaseTournamentManager>>(this, ev => tm = ev.instance);
		}

		public override bool IsValid(object args)
		{
			return true;
		}

		public override void Attach(MHScreen screen, object args)
		{
			if (tm is TournamentManager)
			{
				eventBus.Publish(new NavigationChannel.Open(new ApplicationStartMetaScreen()));
			}
			else
			{
				eventBus.Publish(new NavigationChannel.Open(new SplashScreenLoaderScreen()));
			}
		}

		/// <summary>
		/// The root is on top again once the splash of a build without a tree has closed.
		/// </summary>
		public override void Resume(object args)
		{
			if (!(tm is TournamentManager))
			{
				eventBus.Publish(new NavigationChannel.Open(new TournamentNoTreeMetaScreen()));
			}
		}

		public override void Deattach(MHScreen screen, object args)
		{
		}

		public override string GetFeatureSlug()
		{
			return "ApplicationRoot";
		}
	}
}

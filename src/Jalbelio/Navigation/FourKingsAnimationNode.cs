/*
 * Navigation node for the 4-kings animation modal. Once the tournament manager is provided, it is
 * valid only when the game result is a four-kings win. On attach it opens the modal and pools 52
 * 3D card objects. On detach it drops its event listeners.
 */
namespace Jalbelio.Navigation
{
	using System.Collections.Generic;
	using Jalbelio.Events;
	using Jalbelio.MHResources;

	public class FourKingsAnimationNode : Node
	{
		private AlraVex.BaseTournamentManager tm;
		private bool skipAnimations = false;

		public FourKingsAnimationNode()
		{
			EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<AlraVex.BaseTournamentManager>>(this, (StickyChannel.ProviderRequestAsync<AlraVex.BaseTournamentManager> ev) => {
				tm = ev.instance;
			});
		}

		public override bool IsValid (object args)
		{
			if(skipAnimations)
			{
				return false;
			}

			bool play4KingsAnimation = false;
			if(tm != null)
			{
				IEndGameResult result = tm.GetGameResult();

				if(result == null)
				{
					// Without a result, the node is skipped.
					return false;
				}
				
				play4KingsAnimation = (result.GetResult() == ResultType.Won4K);
			}

			return play4KingsAnimation;
		}

		public override void Attach (MHScreen screen, object args)
		{
			// The modal is destroyed right at detach and its exit transition is skipped.
			destroyModalImmediatelyAtDetach = true;
			ignoreExitTransition = true;

			AttachModalWithCallback(GetResourceSlug("4KingsAnimationModal"), screen);
		}

		public override void Deattach (MHScreen screen, object args)
		{
			EventBus.Instance.RemoveAllListeners(this);
		}

		public override NodeResources GetResourcePaths ()
		{
			List<ResourceOptions> options = new List<ResourceOptions>();
			options.Add(new ResourceOptions(GetResourceSlug("3DCard"), ResourceType.Pooled, 52));

			return new NodeResources(options);
		}

		public override string GetFeatureSlug ()
		{
			return "4kingsAnimation";
		}
	}
}

using System.Collections.Generic;
using UnityEngine;
using Jalbelio.Events;
using Jalbelio.MHResources;

namespace Jalbelio.Navigation
{
	/// <summary>
	/// Shows the screens registered to it: IsValid decides whether a screen shows, Attach puts its
	/// prefab up (AttachModalWithCallback), Deattach runs once its modal has finished or it is
	/// closed.
	/// </summary>
	public abstract class Node
	{
		public MHScreen screen;
		protected IEventBus eventBus = EventBus.Instance;

		public bool destroyModalImmediatelyAtDetach = false;
		public bool ignoreEnterTransition = false;
		public bool ignoreExitTransition = false;

		public abstract bool IsValid(object args);
		public abstract void Attach(MHScreen screen, object args);
		public abstract void Deattach(MHScreen screen, object args);
		public abstract string GetFeatureSlug();

		/// <summary>
		/// Runs when the screen is on top again after the screens opened over it are gone.
		/// </summary>
		public virtual void Resume(object args)
		{
		}

		public FeatureSkinElementSlugs GetResourceSlug(string element)
		{
			return new FeatureSkinElementSlugs(GetFeatureSlug(), element);
		}

		/// <summary>
		/// The prefabs to load (Required) or to warm a pool with (Pooled) before Attach.
		/// </summary>
		public virtual NodeResources GetResourcePaths()
		{
			return new NodeResources(new List<ResourceOptions>());
		}

		protected void AttachModalWithCallback(FeatureSkinElementSlugs slugs, MHScreen screen)
		{
			Manager.Instance.AttachModal(this, screen, ResourceLoader.LoadPrefab(slugs), CustomModalSetup);
		}

		/// <summary>
		/// Runs on the prefab's instance before the modal's lifecycle starts.
		/// </summary>
		protected virtual void CustomModalSetup(GameObject go)
		{
		}
	}
}

/*
 * Node for the main menu. It takes its validity from FTUE storage, attaches the MainMenuPrefab
 * modal under its feature slug, and declares the prefab and extras resources it loads.
 */
using Jalbelio.Base;
using Jalbelio.Framework.FTUE;
using Jalbelio.Events;
using Jalbelio.Navigation;
using Jalbelio.MHResources;
using System.Collections.Generic;
using AlraVex;
using static AlraVex.MHNavigationChannel;

public class MainMenuNode : Node
{
	public MainMenuNode () : base ()
	{
    }

    /// <summary>
    /// The result is true unless the listener runs before the return statement, in which case it is
    /// the storage's HasFinished("main") answer. Each call adds another listener owned by this
    /// node.
    /// </summary>
    public override bool IsValid(object args) {
		bool valid = true;
		EventBus.Instance.AddListener<StickyChannel.ProviderRequestAsync<IFtueStorage>>(
			this, (ev) => {
				valid = ev.instance.HasFinished("main");
		});
		return valid;
	}
    
    public override void Attach(MHScreen screen, object args)
    {
		AttachModalWithCallback(new FeatureSkinElementSlugs(GetFeatureSlug(), "MainMenuPrefab"), screen);
    }
    
    public override void Deattach(MHScreen screen, object args)
    {
    }

    public override NodeResources GetResourcePaths()
    {
        List<ResourceOptions> resources = new List<ResourceOptions>();
        // The prefab and the extras button are Required, while the two login elements are Pooled.
        resources.Add(new ResourceOptions(GetResourceSlug("MainMenuPrefab"), ResourceType.Required));
        resources.Add(new ResourceOptions(new FeatureSkinElementSlugs("MainMenuExtras", "ExtrasBtn"), ResourceType.Required));
        resources.Add(new ResourceOptions(new FeatureSkinElementSlugs("MainMenuExtras", "FacebookLogin"), ResourceType.Pooled));
        resources.Add(new ResourceOptions(new FeatureSkinElementSlugs("MainMenuExtras", "FacebookLogout"), ResourceType.Pooled));

        return new NodeResources(resources);
    }

    public override string GetFeatureSlug()
    {
        return "MainMenuModal";
    }
}

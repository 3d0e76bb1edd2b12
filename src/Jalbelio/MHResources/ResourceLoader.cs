/*
 * Loads prefabs from Resources by feature, element and optional skin, with FeatureSkinElementSlugs
 * building the path.
 */
using UnityEngine;

namespace Jalbelio.MHResources
{
	public static class ResourceLoader
	{
		public static GameObject LoadPrefab(string feature, string element, string skin = null)
		{
			return LoadPrefab(new FeatureSkinElementSlugs(feature, element, skin));
		}

		/// <summary>
		/// A prefab missing from the build throws.
		/// </summary>
		public static GameObject LoadPrefab(FeatureSkinElementSlugs slugs)
		{
			// The as-cast gives null for an asset that is not a GameObject too, so that case
			// throws as well.
			GameObject prefab = Resources.Load(slugs.GetPath()) as GameObject;
			if (prefab == null) throw new UnityException("Prefab " + slugs.GetPath() + " missing from build");
			return prefab;
		}
	}
}

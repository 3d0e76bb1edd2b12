namespace Jalbelio.MHResources
{
	/// <summary>
	/// Names a prefab: Resources/feature/element, or Resources/feature/skin/element with a skin.
	/// </summary>
	public class FeatureSkinElementSlugs
	{
		public string feature;
		public string element;
		public string skin;

		public FeatureSkinElementSlugs(string feature, string element, string skin = null)
		{
			this.feature = feature;
			this.element = element;
			this.skin = skin;
		}

		public string GetPath()
		{
			return feature + "/" + (string.IsNullOrEmpty(skin) ? "" : skin + "/") + element;
		}
	}
}

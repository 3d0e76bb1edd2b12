using System.Collections.Generic;

namespace Jalbelio.MHResources
{
	/// <summary>
	/// The prefabs a node needs.
	/// </summary>
	public class NodeResources
	{
		public List<ResourceOptions> resources;

		public NodeResources(List<ResourceOptions> resources)
		{
			this.resources = resources;
		}
	}
}

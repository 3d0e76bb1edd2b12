namespace Jalbelio.MHResources
{
	/// <summary>
	/// Required prefabs are loaded before a node attaches; pooled ones also warm a pool.
	/// </summary>
	public enum ResourceType
	{
		Required,
		Pooled
	}
}

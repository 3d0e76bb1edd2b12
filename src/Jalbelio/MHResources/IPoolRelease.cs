/// <summary>
/// An object that puts itself back into its pool.
/// </summary>
public interface IPoolRelease
{
	void ReleaseObject();
}

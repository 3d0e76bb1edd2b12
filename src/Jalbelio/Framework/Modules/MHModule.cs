using System;

/// <summary>
/// A feature of the build. The module bundle lists the modules of this build with their property
/// values; each listed module's AtStartApp runs at app start, in bundle order.
/// </summary>
[Serializable]
public class MHModule
{
	public MHModuleProperty enabled = new MHModuleProperty("enabled", true);

	public virtual void AtStartApp()
	{
	}
}

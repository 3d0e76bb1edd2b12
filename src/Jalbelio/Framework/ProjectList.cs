/// <summary>
/// The game's projects, as in ConfigManager.ConfigBundles.
/// </summary>
public class ProjectList
{
	public enum ProjectCode
	{
		CHA1,
		CAT1,
		VER1,
		ZEN1,
		DLS1,
		TOW1,
		SIM1
	}
}

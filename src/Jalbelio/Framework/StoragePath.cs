/// <summary>
/// Where the game keeps its files.
/// </summary>
public static class StoragePath
{
	public static string persistentDataPath { get { return UnityEngine.Application.persistentDataPath; } }
}

/// <summary>
/// Tells MHPlayerPrefs how to store a value: as an int, a plain string, or a JSON string array.
/// </summary>
public enum PrefType
{
	INT,
	STRING,
	STRING_ARRAY
}

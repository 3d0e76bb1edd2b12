/*
 * Reads and writes PlayerPrefs by PrefType. A missing key returns the caller's default, a string
 * array is stored as one JSON array string, and each write or delete saves at once.
 */
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Typed access to PlayerPrefs; a string array is kept as a JSON array.
/// </summary>
public static class MHPlayerPrefs
{
	public static object GetPref(PrefType type, string key, object defaultValue)
	{
		if (!PlayerPrefs.HasKey(key)) return defaultValue;
		switch (type)
		{
			case PrefType.INT:
				return PlayerPrefs.GetInt(key);
			case PrefType.STRING_ARRAY:
				// Each element's Value becomes one string, so a stored ["a","b"] reads back as a
				// two-element array.
				JSONArray array = JSON.Parse(PlayerPrefs.GetString(key)).AsArray;
				string[] values = new string[array.Count];
				for (int i = 0; i < array.Count; i++) values[i] = array[i].Value;
				return values;
			default:
				return PlayerPrefs.GetString(key);
		}
	}

	public static void SetPref(PrefType type, string key, object value)
	{
		switch (type)
		{
			case PrefType.INT:
				PlayerPrefs.SetInt(key, (int)value);
				break;
			case PrefType.STRING_ARRAY:
				JSONArray array = new JSONArray();
				// value must be a string[] here, and an int for INT, or the cast throws.
				foreach (string item in (string[])value) array.Add(new JSONData(item));
				PlayerPrefs.SetString(key, array.ToString());
				break;
			default:
				PlayerPrefs.SetString(key, (string)value);
				break;
		}
		PlayerPrefs.Save();
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeletePref(string key)
	{
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.Save();
	}
}

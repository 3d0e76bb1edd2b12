using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts, from the strings asset; {name} placeholders are filled from the replacements.
/// A key with no text is returned as it is.
/// </summary>
public static class Language
{
	private static Dictionary<string, string> strings;

	public static string Get(string key)
	{
		if (strings == null)
		{
			StringPairList table = Resources.Load("Strings") as StringPairList;
			if (table == null) throw new UnityException("Strings missing from build");
			strings = table.GetAsDictionary();
		}
		string text;
		return strings.TryGetValue(key, out text) ? text : key;
	}

	public static string Get(string key, Dictionary<string, string> replacements)
	{
		string text = Get(key);
		foreach (var pair in replacements)
		{
			text = text.Replace("{" + pair.Key + "}", pair.Value);
		}
		return text;
	}
}

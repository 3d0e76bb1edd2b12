// Stand-in for the Bugsnag crash reporter: keeps the metadata tabs a crash report would carry (no report is sent) and logs each entry.
using System.Collections.Generic;
using UnityEngine;

public static class Bugsnag
{
	static readonly Dictionary<string, Dictionary<string, string>> tabs = new Dictionary<string, Dictionary<string, string>>();

	public static void AddToTab(string tabName, string attributeName, string attributeValue)
	{
		if (!tabs.TryGetValue(tabName, out var tab))
			tabs[tabName] = tab = new Dictionary<string, string>();
		tab[attributeName] = attributeValue;
		Debug.Log("Bugsnag " + tabName + "." + attributeName + " = " + attributeValue);
	}
}

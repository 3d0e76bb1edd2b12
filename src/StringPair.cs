/*
 * Serializable key/value list that converts to a dictionary; a key repeated in storedData keeps
 * its last value, and a null list throws.
 */
using System.Collections.Generic;
using System;
using SQLite4Unity3d;


[Serializable]
public class StringPairList : ConfigBase
{
	public List<StringPair> storedData;

	public StringPairList(){}

	public Dictionary<string,string> GetAsDictionary()
	{
		var dict = new Dictionary<string,string>(storedData.Count);
		foreach (var pair in storedData)
		{
			dict[pair.key] = pair.value;
		}
		return dict;
	}
}
[Serializable]
public class StringPair
{
	public string key;
	public string value;

	public StringPair(){}
}

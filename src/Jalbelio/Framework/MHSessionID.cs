using System;
using UnityEngine;

/// <summary>
/// The install's id: made once, kept in PlayerPrefs.
/// </summary>
public class MHSessionID
{
	private const string key = "mh_session_id";

	public MHSessionID()
	{
		Logger.Info("Session id " + Get());
	}

	public static string Get()
	{
		if (!PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetString(key, Guid.NewGuid().ToString("N"));
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString(key);
	}
}

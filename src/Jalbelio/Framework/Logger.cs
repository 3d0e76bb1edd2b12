/*
 * Sends messages and exceptions to Unity's Debug log at the matching level; while enabled is
 * false, every method does nothing.
 */
using System;

/// <summary>
/// The game's log, written through Unity's Debug.
/// </summary>
public static class Logger
{
	/// <summary>
	/// All four methods read this on each call.
	/// </summary>
	public static bool enabled = true;

	public static void Info(string message)
	{
		if (enabled) UnityEngine.Debug.Log(message);
	}

	public static void Warn(string message)
	{
		if (enabled) UnityEngine.Debug.LogWarning(message);
	}

	public static void Error(string message)
	{
		if (enabled) UnityEngine.Debug.LogError(message);
	}

	public static void Exception(Exception e)
	{
		if (enabled) UnityEngine.Debug.LogException(e);
	}
}

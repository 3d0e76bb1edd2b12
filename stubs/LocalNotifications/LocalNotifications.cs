// Stand-in for the device's local-notifications service: keeps what is scheduled, logs each one when it is due on the device's clock, and drops what is cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotifications
{
	static readonly Dictionary<string, DateTime> scheduled = new Dictionary<string, DateTime>();

	static LocalNotifications()
	{
		UnityEngine.StandIn.Player.Updating += Deliver;
	}

	// A notification of the same name replaces the one scheduled before.
	public static void Schedule(string name, int delaySeconds)
	{
		scheduled[name] = DateTime.UtcNow.AddSeconds(delaySeconds);
		Debug.Log("LocalNotifications: " + name + " scheduled in " + delaySeconds + " s");
	}

	public static void Cancel(string name)
	{
		if (scheduled.Remove(name))
			Debug.Log("LocalNotifications: " + name + " cancelled");
	}

	static void Deliver()
	{
		foreach (var pair in new List<KeyValuePair<string, DateTime>>(scheduled))
		{
			if (pair.Value > DateTime.UtcNow)
				continue;
			scheduled.Remove(pair.Key);
			Debug.Log("LocalNotifications: " + pair.Key + " delivered");
		}
	}
}

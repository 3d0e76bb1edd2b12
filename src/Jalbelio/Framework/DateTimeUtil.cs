/*
 * Both methods return unix time in whole seconds, cast to int.
 */
using System;

public static class DateTimeUtil
{
	public static int GetUnixTimestamp()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	public static int GetUnixTimestamp(DateTime utcTime)
	{
		return (int)(utcTime - DateTime.UnixEpoch).TotalSeconds;
	}
}

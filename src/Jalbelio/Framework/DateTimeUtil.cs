using System;

public static class DateTimeUtil
{
	public static int GetUnixTimestamp()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}

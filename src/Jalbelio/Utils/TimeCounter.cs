using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalbelio.Utils
{
	/// <summary>
	/// A count of seconds shown as text: the largest period with a value and the next ones below
	/// it, periodsDisplayCount periods in all ("2d 5h"), or as a clock.
	/// </summary>
	public class TimeCounter
	{
		public enum Period { Seconds = 1, Minutes, Hours, Days }

		protected static readonly List<Period> periodsAsReversedList = new List<Period> { Period.Days, Period.Hours, Period.Minutes, Period.Seconds };
		protected static readonly Dictionary<Period, int> periodsToSeconds = new Dictionary<Period, int> {
			{ Period.Seconds, 1 }, { Period.Minutes, 60 }, { Period.Hours, 3600 }, { Period.Days, 86400 } };
		private static readonly string[] shortNames = { "s", "m", "h", "d" };
		private static readonly string[] longNames = { "second", "minute", "hour", "day" };

		public string debugName = string.Empty;
		public int periodsDisplayCount = 2;
		public TimeSpan timeSpan;
		protected int countSecondsCurrentStep;

		public int GetValueFor(Period period)
		{
			switch (period)
			{
				case Period.Days: return timeSpan.Days;
				case Period.Hours: return timeSpan.Hours;
				case Period.Minutes: return timeSpan.Minutes;
				default: return timeSpan.Seconds;
			}
		}

		public string GetCurrentStepAsText(bool shortText = false)
		{
			Period largest = periodsAsReversedList.FirstOrDefault(p => GetValueFor(p) > 0);
			if (largest == 0) largest = Period.Seconds;
			return PeriodsAsText(periodsAsReversedList.Where(p => p <= largest && p > largest - periodsDisplayCount), shortText);
		}

		/// <summary>
		/// Every period from the largest with a value down to the seconds.
		/// </summary>
		public string GetCurrentStepAsTextAccurate(bool shortText = false)
		{
			Period largest = periodsAsReversedList.FirstOrDefault(p => GetValueFor(p) > 0);
			if (largest == 0) largest = Period.Seconds;
			return PeriodsAsText(periodsAsReversedList.Where(p => p <= largest), shortText);
		}

		/// <summary>
		/// With no format: "1:02:05" past an hour, else "02:05"; a format is a TimeSpan format.
		/// </summary>
		public string GetCurrentStepAsClock(string format = "")
		{
			if (format.Length > 0) return timeSpan.ToString(format);
			if (timeSpan.TotalHours >= 1) return string.Format("{0}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
			return string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
		}

		private string PeriodsAsText(IEnumerable<Period> periods, bool shortText)
		{
			var parts = periods.Select(p => {
				int value = GetValueFor(p);
				if (shortText) return value + shortNames[(int)p - 1];
				return value + " " + longNames[(int)p - 1] + (value == 1 ? "" : "s");
			});
			return string.Join(" ", parts);
		}
	}
}

/*
 * Ordinal week numbers 1 to 5, with Last as 5, plus two rule structs that each hold a single
 * minimal TimeSpan interval.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaWeekDayNumberInMonth : int
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Last = 5
    };


    [Serializable]
    	public struct JalderiaRepeatIntervalRule
		{
			public TimeSpan minimalInterval;
		};

    [Serializable]
		public struct JalderiaReplicationIntervalRule
		{
			public TimeSpan minimalInterval;
		};
}

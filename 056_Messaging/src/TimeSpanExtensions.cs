/*
 * Formats a TimeSpan as its non-zero day, hour, minute, second and millisecond parts, largest
 * first.
 */
using System;
using System.Collections.Generic;

public static class TimeSpanExtensions
{
  public static string ToReadableString(this TimeSpan ms)
  {
    List<string> stringList = new List<string>();
    if (ms.Days != 0)
      stringList.Add($"{ms.Days} day");
    if (ms.Hours != 0)
      stringList.Add($"{ms.Hours} hour");
    if (ms.Minutes != 0)
      stringList.Add($"{ms.Minutes} min");
    if (ms.Seconds != 0)
      stringList.Add($"{ms.Seconds} sec");
    if (ms.Milliseconds != 0)
      stringList.Add($"{ms.Milliseconds} ms");
    // Parts are joined with no separator, so 1 hour 5 minutes gives "1 hour5 min". A zero span
    // gives an empty string.
    return string.Join(string.Empty, stringList.ToArray());
  }
}

namespace VALSAFEN.SharedEverywhere;

#region using

using System;

#endregion

/// <summary>Класс расширения <see cref="TimeSpan" />.</summary>
public static class TimeSpanExtensions
{
    /// <summary>Короткая запись для журнала: "hh:mm:ss", с днями "d.hh:mm:ss", без долей секунды.</summary>
    public static string ToShortString(this TimeSpan instance)
    {
        var format = instance.Days != 0 ? @"d\.hh\:mm\:ss" : @"hh\:mm\:ss";
        var result = (instance < TimeSpan.Zero ? "-" : string.Empty) + instance.Duration().ToString(format);
        return result;
    }
}

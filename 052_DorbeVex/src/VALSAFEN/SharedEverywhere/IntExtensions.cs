namespace VALSAFEN.SharedEverywhere;

#region using

using System;
using JetBrains.Annotations;
using VALSAFEN.Core;

#endregion

/// <summary>Класс расширения <see cref="Int32" />: размеры в байтах.</summary>
public static class IntExtensions
{
    /// <summary>Представить как количество кибибайтов (в байтах).</summary>
    [PublicAPI]
    public static long KB(this int instance)
    {
        if(instance < 0)
        {
            throw new ArgumentException(nameof(StringsLogger.TheNumberOfBytesCannotBeNegative));
        }

        // For example, 256 gives 262_144.
        var result = instance * 1_024L;
        return result;
    }

    /// <summary>Представить как количество мебибайтов (в байтах).</summary>
    [PublicAPI]
    public static long MB(this int instance)
    {
        var result = instance.KB() * 1_024;
        return result;
    }

    /// <summary>Представить как количество гибибайтов (в байтах).</summary>
    [PublicAPI]
    public static long GB(this int instance)
    {
        var result = instance.MB() * 1_024;
        return result;
    }

    /// <summary>The same count of kibibytes as an int, for buffer sizes.</summary>
    public static int KBInt(this int instance)
    {
        return checked((int)instance.KB());
    }

    /// <summary>The same count of mebibytes as an int, for buffer sizes.</summary>
    public static int MBInt(this int instance)
    {
        return checked((int)instance.MB());
    }
}

namespace VALSAFEN.SharedEverywhere;

#region using

using System;
using JetBrains.Annotations;
using Operations.Logger;
using VALSAFEN.Core;

#endregion

/// <summary>Класс расширения <see cref="Double" />.</summary>
public static class DoubleExtensions
{
    /// <summary>Точка отсчета для работы с Unix-датами UTC.</summary>
    public static readonly DateTime UnixEpochUtc;

    /// <summary>Дата/время, после которой число считается как миллисекунды; иначе секунды.</summary>
    private static readonly double _limit;

    /// <summary>
    /// Runs once before any member is used, so the epoch and the seconds-or-milliseconds limit are
    /// ready for the first conversion.
    /// </summary>
    static DoubleExtensions()
    {
        UnixEpochUtc = new(1970,
            1,
            1,
            0,
            0,
            0,
            0,
            DateTimeKind.Utc);

        var maxDate = DateTime.MaxValue;
        // This is the number of seconds from the epoch to the largest DateTime, roughly 2.5e11. A
        // larger value cannot be seconds, because AddSeconds would go past the DateTime range.
        _limit = (maxDate.ToUniversalTime() - UnixEpochUtc).TotalSeconds;
    }

    /// <summary>Погрешность при проверке равенства нецелых чисел.</summary>
    [PublicAPI]
    public static double Epsilon
    {
        get
        {
            // Just under 0.0005, so a difference of exactly 0.0005 counts as unequal and anything
            // smaller counts as equal.
            const double precision = 0.00049999999999;
            return precision;
        }
    }

    /// <summary>Быстрая вариация на тему даты/времени из Unix-формата Utc в понятный формат.</summary>
    [PublicAPI]
    public static DateTime ToDateTimeUtcFromUnix([NotNull] this double instance)
    {
        // For example, 1_600_000_000 is below the limit and is read as seconds, while
        // 1_600_000_000_000 is above it and is read as milliseconds. Values close to the limit can
        // still be too large for AddMilliseconds or AddSeconds, and then those calls throw.
        var result = instance > _limit
            ? UnixEpochUtc.AddMilliseconds(instance)
            : UnixEpochUtc.AddSeconds(instance);

        return result;
    }

    /// <summary>
    ///     Оценка равенства чисел. A смотрится как равные, если он всего на 0.0001, т.е. меньше, чем 0.0005, отличается
    ///     от B.
    /// </summary>
    [PublicAPI]
    public static bool IsEquals(this double instance, double by)
    {
        // The comparison is strict. NaN makes it false, so NaN is never equal to anything,
        // including another NaN.
        var result = Math.Abs(instance - by) < Epsilon;
        return result;
    }

    /// <summary>
    ///     Оценка неравенства чисел. A смотрится как неравные, если он на 0.0001, т.е. больше, чем 0.0005, отличается от B.
    /// </summary>
    [PublicAPI]
    public static bool IsNotEquals(this double instance, double by)
    {
        var result = !IsEquals(instance, by);
        return result;
    }

    /// <summary>
    ///     Оценка равенства чисел. A смотрится как равные, если он всего на 0.0001, т.е. меньше, чем 0.0005, отличается
    ///     от B.
    /// </summary>
    public static bool IsEquals(this double instance, double? by)
    {
        // A null by is never equal to a plain number.
        var result = by.HasValue && Math.Abs(instance - by.Value) < Epsilon;
        return result;
    }

    /// <summary>
    ///     Оценка неравенства чисел. A смотрится как неравные, если он на 0.0001, т.е. больше, чем 0.0005, отличается от B.
    /// </summary>
    public static bool IsNotEquals(this double instance, double? by)
    {
        var result = !IsEquals(instance, by);
        return result;
    }

    /// <summary>
    ///     Оценка равенства чисел. A смотрится как равные, если он всего на 0.0001, т.е. меньше, чем 0.0005, отличается
    ///     от B.
    /// </summary>
    [PublicAPI]
    public static bool IsEquals(this double? instance, double by)
    {
        var result = instance.HasValue && Math.Abs(instance.Value - by) < Epsilon;
        return result;
    }

    /// <summary>
    ///     Оценка неравенства чисел. A смотрится как неравные, если он на 0.0001, т.е. больше, чем 0.0005, отличается от
    ///     B.
    /// </summary>
    [PublicAPI]
    public static bool IsNotEquals(this double? instance, double by)
    {
        var result = !IsEquals(instance, by);
        return result;
    }

    /// <summary>
    ///     Оценка равенства чисел. A смотрится как равные, если он всего на 0.0001, т.е. меньше, чем 0.0005, отличается
    ///     от B.
    /// </summary>
    [PublicAPI]
    public static bool IsEquals(this double? instance, double? by)
    {
        // Two nulls count as equal, and a null against a value counts as unequal.
        var result = !instance.HasValue && !by.HasValue
                     || instance.HasValue
                     && by.HasValue
                     && Math.Abs(instance.Value - by.Value) < Epsilon;

        return result;
    }

    /// <summary>
    ///     Оценка неравенства чисел. A смотрится как неравные, если он на 0.0001, т.е. больше, чем 0.0005, отличается от B
    ///     или Nan.
    /// </summary>
    [PublicAPI]
    public static bool IsNotEquals(this double? instance, double? by)
    {
        var result = !IsEquals(instance, by);
        return result;
    }

    /// <summary>
    ///     Оценка "больше" чисел. Возвращает <see langword="true"/>, если число больше
    ///     другого B с учетом допустимой невязки. Нечисла не входят в выборку.
    /// </summary>
    /// <param name="instance">Число для оценки</param>
    /// <param name="by">С чем сравнить</param>
    [PublicAPI]
    public static bool IsGreater(this double instance, double by)
    {
        // The difference must go beyond the tolerance. For example, 1.0004 is not greater than
        // 1.0, so two values within Epsilon are neither greater nor less than each other.
        var result = instance - by > Epsilon;
        return result;
    }

    /// <summary>
    ///     Оценка "меньше" чисел. Возвращает <see langword="true"/>, если число
    ///     меньше другого B с учетом допустимой невязки. Нечисла не входят в выборку.
    /// </summary>
    /// <param name="instance">Число для оценки</param>
    /// <param name="by">С чем сравнить</param>
    [PublicAPI]
    public static bool IsLess(this double instance, double by)
    {
        // This mirrors IsGreater: by must exceed instance by more than Epsilon. A NaN on either
        // side gives false.
        var result = by - instance > Epsilon;
        return result;
    }

    /// <summary>Представить как количество кибибайтов.</summary>
    [PublicAPI]
    public static double KB(this double instance)
    {
        // Negative input is rejected. The exception message is the resource key name that nameof
        // produces.
        if(instance < 0)
        {
            throw new ArgumentException(nameof(StringsLogger.TheNumberOfBytesCannotBeNegative));
        }

        // For example, 1 gives 1024 and 2.5 gives 2560.
        var result = instance * 1_024;
        return result;
    }

    /// <summary>Представить как количество мебибайтов.</summary>
    [PublicAPI]
    public static double MB(this double instance)
    {
        if(instance < 0)
        {
            throw new ArgumentException(nameof(StringsLogger.TheNumberOfBytesCannotBeNegative));
        }

        // Goes through KB, so the negativity check runs again there. 1 gives 1_048_576.
        var result = (instance.KB() * 1_024);
        return result;
    }

    /// <summary>Представить как количество гибибайтов.</summary>
    /// <param name="instance">Байты</param>
    /// <exception cref="ArgumentException">Если байты отрицательные</exception>
    [PublicAPI]
    public static double GB(this double instance)
    {
        if(instance < 0)
        {
            throw new ArgumentException(nameof(StringsLogger.TheNumberOfBytesCannotBeNegative));
        }

        var result = (instance.MB() * 1_024);
        return result;
    }

    /// <summary>Представить как количество гибибайтов безопасно.</summary>
    /// <param name="instance">Байты</param>
    [PublicAPI]
    public static double GBSafe(this double instance)
    {
        try
        {
            // This method has no negativity check of its own. MB still throws ArgumentException
            // for a negative value, and this catch does not handle it.
            var result = (instance.MB() * 1_024);
            return result;
        }
        catch(OverflowException)
        {
            return long.MaxValue;
        }
    }

    /// <summary>Представить как количество тебибайтов.</summary>
    [PublicAPI]
    public static double TB(this double instance)
    {
        if(instance < 0)
        {
            throw new ArgumentException(nameof(StringsLogger.TheNumberOfBytesCannotBeNegative));
        }

        // Each step chains the previous unit, so 1 gives 1024 to the fourth power, that is
        // 1_099_511_627_776.
        var result = (instance.GB() * 1_024);
        return result;
    }
}

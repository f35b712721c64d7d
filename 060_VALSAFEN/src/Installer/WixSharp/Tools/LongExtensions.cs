/*
 * Formats byte counts as human-readable size and speed strings and converts between byte counts
 * and binary units, all as extension methods on long. Size strings divide by 1024 per step and
 * take their label from _sizeUnits. Speed strings turn bytes into bits, divide by 1000 per step
 * and take their label from _speedUnits. The static constructor fills both label arrays through
 * SetResources before any method runs. KB, MB, GB and TB multiply in checked context, so results
 * past long.MaxValue throw OverflowException; GBSafe instead clamps them.
 */
using System;
using System.Globalization;

namespace VALSAFEN.Installer.WixSharp.Tools
{
    public static class LongExtensions
    {
        static LongExtensions()
        {
            SetResources();
        }

        /// <summary>
        /// Public, so the label arrays can be rebuilt at any time. ToSizeString's largest used
        /// limit, 5, reaches the sixth size label, and ToSpeedString derives its limit from the
        /// speed array's length.
        /// </summary>
        public static void SetResources()
        {
            _sizeUnits = new string[] {"Bytes", "KB", "MB", "GB", "TB", "PB"};
            _speedUnits = new string[] {"bps", "Kbps", "Mbps", "Gbps"};
        }

        #region ToSizeString

        /// <summary>
        /// Scales gigabytes to bytes through the MB and KB steps, each checked, so input above
        /// 8,589,934,591 throws OverflowException. Negative input fails in ToSizeString, which this
        /// chain calls with negatives disallowed.
        /// </summary>
        public static string GbToSizeString(this long gigaBytes)
        {
            return MbToSizeString(checked(gigaBytes * 1024));
        }

        public static string MbToSizeString(this long megaBytes)
        {
            return KbToSizeString(checked(megaBytes * 1024));
        }

        public static string KbToSizeString(this long kiloBytes)
        {
            return ToSizeString(checked(kiloBytes * 1024));
        }

        /// <summary>
        /// The Any variants accept negative values and cap the label at TB (limit 4). The non-Any
        /// chain ends in the limit-5 overload, which can reach PB.
        /// </summary>
        public static string GbToSizeStringAny(this long gigaBytes)
        {
            return MbToSizeStringAny(checked(gigaBytes * 1024));
        }

        public static string MbToSizeStringAny(this long megaBytes)
        {
            return KbToSizeStringAny(checked(megaBytes * 1024));
        }

        public static string KbToSizeStringAny(this long kiloBytes)
        {
            return ToSizeString(checked(kiloBytes * 1024), 4, true);
        }

        /// <summary>
        /// A call with one argument binds to this overload rather than the one with optional
        /// parameters. A plain call on a long therefore uses limit 5 and rejects negatives.
        /// </summary>
        public static string ToSizeString(this long bytes)
        {
            return ToSizeString(bytes, 5);
        }


        public static string ToSizeStringAny(this long bytes)
        {
            return ToSizeString(bytes, 4, true);
        }

        /// <summary>
        /// Divides by 1024 at most limit times and stops once the integer quotient would be zero; i
        /// counts the divisions and selects the label. result holds the last division as a double,
        /// while bytes keeps the truncated integer for the next step. Example: 1536 gives result
        /// 1.5 and bytes 1, then stops with i = 1, returning "1.50 KB". An input of 500 never
        /// divides and returns "500 Bytes".
        /// </summary>
        public static string ToSizeString(this long bytes, int limit = 4, bool allowNegative = false)
        {
            int multiplier = 1;
            // Negatives are rejected unless allowNegative is set. When it is, the magnitude is
            // scaled and the sign is restored afterwards through multiplier.
            if (bytes < 0)
            {
                if (!allowNegative)
                    throw new ArgumentException("bytes can't be negative");

                multiplier = -1;
            }

            var result = 0.0;
            bytes *= multiplier;

            int i;
            // limit must stay at most 5, the last index of _sizeUnits. With limit 4, a value of 5
            // PB stays in TB and prints as "5120.00 TB".
            for (i = 0; i < limit; i++)
            {
                if (bytes / 1024 <= 0)
                    break;

                result = bytes / 1024.0;
                bytes /= 1024;
            }

            // Restores the sign on both the integer and the fractional value, because either one
            // may be printed below.
            bytes *= multiplier;
            result *= multiplier;

            // Invariant culture keeps '.' as the decimal separator whatever the machine locale is.
            // Scaled values get two decimals, and unscaled byte counts print as integers.
            return i != 0
                   ? string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0:0.00} {1}", result, _sizeUnits[i])
                   : string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0} {1}", bytes, _sizeUnits[i]);
        }

        #endregion

        #region ToSizeString

        /// <summary>
        /// Unlike KbToSizeString, which ends at the limit-5 overload, this method caps the label at
        /// TB and can accept negatives.
        /// </summary>
        public static string KBToSizeString(this long kiloBytes, bool allowNegative = false)
        {
            return ToSizeString(checked(kiloBytes * 1024), 4, allowNegative);
        }

        #endregion

        #region ToSpeedString

        /// <summary>
        /// Speed uses decimal steps: the byte count is multiplied by 8, then divided by 1000 per
        /// step, up to Gbps. Example: 1,500,000 bytes is 12,000,000 bits, which divides twice to
        /// 12.0 and prints "12 Mbps". The "{0:0}" format rounds to a whole number.
        /// </summary>
        public static string ToSpeedString(this long bytes, bool allowNegative = false)
        {
            int multiplier = 1;
            if (bytes < 0)
            {
                if (!allowNegative)
                    throw new ArgumentException("bytes can't be negative");

                multiplier = -1;
            }

            // Both casts wrap negatives to two's-complement ulong values, and their product modulo
            // 2^64 is the magnitude. For example, bytes = -2 gives (2^64 - 1)(2^64 - 2), which is
            // 2 modulo 2^64, so bits = 16.
            var bits = (ulong) multiplier * (ulong) bytes * 8UL;
            var dResult = 0.0;

            int i;
            // The last speed label is the cap, so the loop runs at most Length - 1 times and i
            // always stays a valid index.
            var limit = _speedUnits.Length - 1;
            for (i = 0; i < limit; i++)
            {
                if (bits / 1000UL <= 0)
                    break;

                dResult = bits / 1000.0;
                bits /= 1000;
            }

            // multiplier puts the sign back. The unscaled branch is taken only when bits is below
            // 1000, so the cast to long cannot lose anything.
            return i != 0
                   ? string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0:0} {1}", multiplier * dResult, _speedUnits[i])
                   : string.Format(CultureInfo.InvariantCulture.NumberFormat, "{0:0} {1}", multiplier * (long) bits, _speedUnits[i]);
        }

        #endregion

        #region <conversion>

        /// <summary>
        /// Bytes, and any value outside the listed cases, return size unchanged, and only that path
        /// accepts negatives. The other units go through helpers that throw on negative input.
        /// </summary>
        public static long ToBytes(this long size, SizeUnit unit)
        {
            switch (unit)
            {
                case SizeUnit.Bytes:
                    return size;
                case SizeUnit.KB:
                    return KB(size);
                case SizeUnit.MB:
                    return MB(size);
                case SizeUnit.GB:
                    return GB(size);
                case SizeUnit.TB:
                    return TB(size);
                case SizeUnit.PB:
                    // PB has no helper of its own, so it multiplies the TB result by another 1024.
                    return TB(size) * 1024;
                default:
                    return size;
            }
        }

        public static long BytesToKB(this long bytes)
        {
            if (bytes < 0)
                throw new ArgumentException("bytes can't be negative");

            // Math.Round uses its default round-to-even rule at midpoints. 1536 bytes (1.5 KB)
            // becomes 2, while 2560 bytes (2.5 KB) also becomes 2.
            return (long) Math.Round(bytes / 1024D);
        }

        public static long BytesToMB(this long bytes)
        {
            if (bytes < 0)
                throw new ArgumentException("bytes can't be negative");

            // Rounds the already-rounded KB count a second time. For example, 1,572,864 bytes is
            // 1536 KB, which is 1.5 MB and rounds to 2.
            return (long) Math.Round(BytesToKB(bytes) / 1024D);
        }

        public static double BytesToGB(this long bytes)
        {
            if (bytes < 0)
                throw new ArgumentException("bytes can't be negative");

            // The result is not rounded to whole GB: the integer MB count is divided as a double,
            // so 1536 MB gives 1.5.
            return BytesToMB(bytes) / 1024D;
        }

        /// <summary>
        /// KB, MB, GB and TB each reject negatives before their checked multiply, so negative input
        /// throws ArgumentException and oversized input throws OverflowException. Each one builds
        /// on the unit below it, e.g. GB(2) = 2 * 1024 * 1024 * 1024 = 2,147,483,648.
        /// </summary>
        public static long KB(this long kiloBytes)
        {
            if (kiloBytes < 0)
                throw new ArgumentException("kiloBytes can't be negative");

            return checked(kiloBytes * 1024);
        }

        public static long MB(this long megaBytes)
        {
            if (megaBytes < 0)
                throw new ArgumentException("megaBytes can't be negative");

            return checked(KB(megaBytes) * 1024);
        }

        public static long GB(this long gigaBytes)
        {
            if (gigaBytes < 0)
                throw new ArgumentException("gigaBytes can't be negative");

            return checked(MB(gigaBytes) * 1024);
        }

        /// <summary>
        /// Only overflow is clamped to long.MaxValue. Negative input still throws ArgumentException
        /// from MB, because only OverflowException is caught.
        /// </summary>
        public static long GBSafe(this long gigaBytes)
        {
//          Checked so that an overflow throws and is caught below
            try
            {
                return checked(MB(gigaBytes)*1024);
            }
            catch(OverflowException)
            {
                return long.MaxValue;
            }
        }

        public static long TB(this long teraBytes)
        {
            if (teraBytes < 0)
                throw new ArgumentException("teraBytes can't be negative");

            return checked(GB(teraBytes) * 1024);
        }

        /// <summary>
        /// Picks the largest binary unit that keeps the value at 1 or more, up to PB, and rounds
        /// half up by adding 0.5 before truncating. Example: 1536 bytes has a base-1024 log of
        /// about 1.06, giving index 1, and 1.5 + 0.5 truncates to 2, so the result is 2 with unit
        /// KB. Zero returns 0 Bytes before the logarithm is taken, since the log is undefined
        /// there.
        /// </summary>
        public static int RoundBytesToDisplayedValue(this long bytes, out SizeUnit unit)
        {
            unit = SizeUnit.Bytes;

            if (bytes == 0)
                return 0;

            // The sign is set aside and reapplied at the end. long.MinValue has no positive
            // counterpart, so Math.Abs throws OverflowException for it.
            var isNegative = bytes < 0L;
            bytes = Math.Abs(bytes);

            var sizeUnits = new SizeUnit[]
                            {
                                    SizeUnit.Bytes,
                                    SizeUnit.KB,
                                    SizeUnit.MB,
                                    SizeUnit.GB,
                                    SizeUnit.TB,
                                    SizeUnit.PB
                            };

            // Math.Min caps the index at PB, so values of 1024 PB or more are still reported in
            // PB.
            var index = Math.Min((int) Math.Log(bytes, 1024), sizeUnits.Length - 1);
            var result = (int) (bytes / Math.Pow(1024, index) + 0.5);
            unit = sizeUnits[index];

            return isNegative
                   ? -result
                   : result;
        }

        /// <summary>
        /// Chooses the unit the same way as RoundBytesToDisplayedValue but returns the unrounded
        /// quotient; for example, 1536 bytes gives 1.5 with unit KB.
        /// </summary>
        public static double BytesToDisplayedValue(this long bytes, out SizeUnit unit)
        {
            unit = SizeUnit.Bytes;

            if (bytes == 0)
                return 0;

            var isNegative = bytes < 0L;
            bytes = Math.Abs(bytes);

            var sizeUnits = new SizeUnit[]
                            {
                                    SizeUnit.Bytes,
                                    SizeUnit.KB,
                                    SizeUnit.MB,
                                    SizeUnit.GB,
                                    SizeUnit.TB,
                                    SizeUnit.PB
                            };

            var index = Math.Min((int) Math.Log(bytes, 1024), sizeUnits.Length - 1);
            var result = bytes / Math.Pow(1024, index);
            unit = sizeUnits[index];

            return isNegative
                   ? -result
                   : result;
        }

        #endregion

        /// <summary>
        /// Size labels, indexed by the division count in ToSizeString and assigned only in
        /// SetResources.
        /// </summary>
        private static string[] _sizeUnits;
        /// <summary>
        /// Speed labels, indexed by the division count in ToSpeedString. The array's length also
        /// sets that method's limit.
        /// </summary>
        private static string[] _speedUnits;
    }
}

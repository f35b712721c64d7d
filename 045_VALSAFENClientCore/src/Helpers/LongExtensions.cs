using System;
using System.Globalization;

namespace VALSAFEN.SharedEverywhere
{
    /// <summary>Byte counts as the client shows them: "1.50 MB", whole "Bytes" below 1 KB.</summary>
    public static class LongExtensions
    {
        private static readonly string[] _sizeUnits = { "Bytes", "KB", "MB", "GB", "TB", "PB" };

        public static string ToSizeString(this long bytes)
        {
            double result = 0;
            int i;
            for (i = 0; i < _sizeUnits.Length - 1 && bytes / 1024 > 0; i++)
            {
                result = bytes / 1024.0;
                bytes /= 1024;
            }
            return i != 0
                ? string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1}", result, _sizeUnits[i])
                : string.Format(CultureInfo.InvariantCulture, "{0} {1}", bytes, _sizeUnits[i]);
        }

        public static long BytesToKB(this long bytes)
        {
            if (bytes < 0)
                throw new ArgumentException("bytes can't be negative");

            return (long) Math.Round(bytes / 1024D);
        }

        /// <summary>Rounds to whole KB first, then to MB (the installer's LongExtensions rule).</summary>
        public static long BytesToMB(this long bytes)
        {
            if (bytes < 0)
                throw new ArgumentException("bytes can't be negative");

            return (long) Math.Round(BytesToKB(bytes) / 1024D);
        }

        /// <summary>Divides the rounded MB count, so the result moves in steps of 1/1024 GB.</summary>
        public static double BytesToGB(this long bytes)
        {
            if (bytes < 0)
                throw new ArgumentException("bytes can't be negative");

            return BytesToMB(bytes) / 1024D;
        }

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

        public static long TB(this long teraBytes)
        {
            if (teraBytes < 0)
                throw new ArgumentException("teraBytes can't be negative");

            return checked(GB(teraBytes) * 1024);
        }

        private static readonly string[] _speedUnits = { "bps", "Kbps", "Mbps", "Gbps" };

        /// <summary>Bytes per second as bits in decimal steps (the installer's LongExtensions rule): 1500 is "12 Kbps".</summary>
        public static string ToSpeedString(this long bytes)
        {
            if (bytes < 0)
                throw new ArgumentException("bytes can't be negative");

            var bits = (ulong) bytes * 8UL;
            var result = 0.0;
            int i;
            for (i = 0; i < _speedUnits.Length - 1 && bits / 1000UL > 0; i++)
            {
                result = bits / 1000.0;
                bits /= 1000;
            }
            return i != 0
                ? string.Format(CultureInfo.InvariantCulture, "{0:0} {1}", result, _speedUnits[i])
                : string.Format(CultureInfo.InvariantCulture, "{0:0} {1}", (long) bits, _speedUnits[i]);
        }
    }
}

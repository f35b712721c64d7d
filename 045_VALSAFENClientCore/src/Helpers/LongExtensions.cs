using System.Globalization;

namespace VALSAFEN.SharedEverywhere
{
    /// <summary>Byte counts as the client shows them: "1.50 MB", whole "Bytes" below 1 KB.</summary>
    public static class LongExtensions
    {
        private static readonly string[] _sizeUnits = { "Bytes", "KB", "MB", "GB", "TB", "PB" };

        /// <summary>The count of kibibytes in bytes.</summary>
        public static long KB(this long kiloBytes)
        {
            return kiloBytes * 1024;
        }

        /// <summary>The count of mebibytes in bytes.</summary>
        public static long MB(this long megaBytes)
        {
            return megaBytes.KB() * 1024;
        }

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
    }
}

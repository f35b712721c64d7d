using System.Globalization;

namespace DorbeVex.Common
{
    /// <summary>
    /// The library's short form of string.Format, called on the format string (SmartScannerException).
    /// </summary>
    public static class StringFormatExtensions
    {
        public static string Fmt(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}

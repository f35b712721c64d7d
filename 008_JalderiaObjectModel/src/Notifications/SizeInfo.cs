using System;
using System.Globalization;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// Provides value formatting of a size in bytes using string format below:
    /// {n t|g|m|k|b} - n - precision, t|g|m|k|b size unit: t - terabytes |g - gigabytes|m - megabytes|k - kilobytes or b - bytes
    /// </summary>
    public struct SizeInfo : IFormattable
    {
        //One kilobyte
        private const ulong Kb = 1024;
        //One megabyte
        private const ulong Mb = 1024 * Kb;
        //One gigabyte
        private const ulong Gb = 1024 * Mb;
        //One terabyte
        private const ulong Tb = 1024 * Gb;

        //Default fixed point to print a floating point number
        private const byte DefaultFixedPoints = 2;

        /// <summary>
        /// Number of bytes to being formatted.
        /// </summary>
        public UInt64 DataSize;

        /// <summary>
        /// Any byte count is accepted, including zero, which formats as "0.00 b".
        /// </summary>
        public SizeInfo(UInt64 dataSize)
        {
            this.DataSize = dataSize;
        }

        /// <summary>
        /// Surrogate method of <see cref="Object.ToString"/>
        /// </summary>
        /// <param name="format">String format which describes order of a size unit and precision, default format - "G2".</param>
        /// <param name="formatProvider">An object which provides culture-specific formatting information about the current instance.</param>
        /// <returns>Formatted value</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            char unit;
            byte precision;
            // Only the first character picks the unit, and only one digit after it is read as
            // precision. "m12" uses precision 1.
            if (!string.IsNullOrEmpty(format) && format.Length > 0)
            {
                unit = format[0];
                if (format.Length > 1 && Char.IsDigit(format[1]))
                    precision = byte.Parse(format.Substring(1, 1));
                else
                    precision = DefaultFixedPoints;
            }
            else
            {
                // A null or empty format means automatic unit selection with two decimals.
                unit = 'G';
                precision = DefaultFixedPoints;
            }

            if (formatProvider == null)
                formatProvider = CultureInfo.CurrentCulture;

            double value;
            string prefix;
                
            FormatValue(unit, out value, out prefix);

            // For example, 1536 bytes with format "k1" gives "1.5 Kb".
            return String.Format("{0} {1}", value.ToString(string.Format("F{0}", precision), formatProvider), prefix);
        }

        /// <summary>
        /// Formats a number depending on format and offers a unit prefix such as Gb, Mb etc.
        /// </summary>
        /// <param name="format">Format of destiny value.</param>
        /// <param name="value">String representation of the value being formatted.</param>
        /// <param name="prefix">Unit prefix</param>
        private void FormatValue(char format, out double value, out string prefix)
        {
            // Unit letters are case-sensitive. Only uppercase 'G' selects the unit automatically,
            // so "M" throws FormatException.
            switch (format)
            {
                case 'g':   // Gigabytes
                    value = this.DataSize / (double)Gb;
                    prefix = "Gb";
                    break;

                case 'm':   // Megabytes
                    value = this.DataSize / (double)Mb;
                    prefix = "Mb";    
                    break;

                case 'k':   // Kilobytes
                    value = this.DataSize / (double)Kb;
                    prefix = "Kb";
                    break;

                case 't':
                    value = this.DataSize / (double)Tb;
                    prefix = "Tb";
                    break;
                case 'b': // Bytes
                    value = this.DataSize;
                    prefix = "b"; 
                    break;

                // Automatic selecting of a unit by size
                case 'G':
                    // The comparisons are strict. 1024 bytes stays "1024.00 b", while 1536 bytes
                    // becomes "1.50 Kb".
                    if (this.DataSize > Tb) FormatValue('t', out value, out prefix);
                    else if (this.DataSize > Gb) FormatValue('g', out value, out prefix);
                    else if (this.DataSize > Mb) FormatValue('m', out value, out prefix);
                    else if (this.DataSize > Kb) FormatValue('k', out value, out prefix);
                    else FormatValue('b', out value, out prefix);
                    break;

                default:    // Unknown format throws an exception
                    throw new FormatException(String.Format("The {0} format is not supported", format));
            }
        }
    }
}

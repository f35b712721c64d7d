/*
 * Turns files and sizes into display text. Type names come from the shell through ImageService and
 * are cached in two tables, one keyed by full file name and one by extension, so each key queries
 * the shell once. SizeOfFile picks the largest unit, from bytes to terabytes, that keeps the value
 * under 1024, and it can append the same size in a chosen fixed unit. FormatNum trims trailing
 * zeros from two decimals.
 */
using System;
using System.Collections;
using System.Text;
using DorbeVex.Common;

namespace DorbeVex.Library.Core
{
    public static class FileInfoService
    {
        private static readonly Hashtable tbl_filename_Type = new Hashtable();
        private static readonly Hashtable tbl_ext_Type = new Hashtable();

        /// <summary>
        /// The first call for a name queries the actual file. If that gives an empty type name, it
        /// asks again with SHGFI_USEFILEATTRIBUTES, which resolves the type from the name alone.
        /// Whatever comes back is cached and returned on later calls without asking again.
        /// </summary>
        public static string TypeOfFile_ByFileName(string filename)
        {
            if (!tbl_filename_Type.ContainsKey(filename))
            {
                string _type = ImageService.GetIconInfo(filename,
                    ImageService.SHGFI.SHGFI_TYPENAME).szTypeName;

                if (_type == String.Empty)
                    _type = ImageService.GetIconInfo(filename,
                        ImageService.SHGFI.SHGFI_TYPENAME | ImageService.SHGFI.SHGFI_USEFILEATTRIBUTES).szTypeName;

                tbl_filename_Type.Add(filename, _type);

                return _type;
            }

            return (string)tbl_filename_Type[filename];
        }

        /// <summary>
        /// Expects the extension without its dot, for example "txt", which is then queried as
        /// ".txt" by name only, so no file needs to exist.
        /// </summary>
        public static string TypeOfFile_ByFileExt(string ext)
        {
            if (!tbl_ext_Type.ContainsKey(ext))
            {

                string _type = ImageService.GetIconInfo("." + ext, 
                    ImageService.SHGFI.SHGFI_TYPENAME | ImageService.SHGFI.SHGFI_USEFILEATTRIBUTES).szTypeName;

                tbl_ext_Type.Add(ext, _type);

                return _type;
            }

            return (string)tbl_ext_Type[ext];
        }

        /// <summary>
        /// Values count up from None = 0 and Bytes = 1 to GBytes = 4, and ConvertFileSize uses
        /// these numbers as powers of 1024.
        /// </summary>
        public enum DescSize
        {
            None,
            Bytes,
            Kbytes,
            Mbyte,
            GBytes
        }

        public static string SizeOfFile(long size)
        {
            return SizeOfFile(size, DescSize.None);
        }
        public static string SizeOfFile(ulong size)
        {
            return SizeOfFile(size, DescSize.None);
        }

        /// <summary>
        /// Negative sizes are rejected before the cast to ulong, which would otherwise turn them
        /// into huge values.
        /// </summary>
        public static string SizeOfFile(long size, DescSize desc)
        {
            if (size < 0)
            {
                throw new ArgumentException("size can't be negative");
            }
            return SizeOfFile((ulong)size, desc);
        }

        /// <summary>
        /// Example: 1536 with DescSize.Bytes is not under 1024, but kb = 1.5 is, so the text is
        /// "1.5" plus the Kb resource, followed by " (1 536 " plus the bytes resource and ")".
        /// Sizes of 1024 terabytes and more still use terabytes.
        /// </summary>
        public static string SizeOfFile(ulong size, DescSize desc)
        {
            var _sRetVal = new StringBuilder();
            double kb = size / (double)(1024);
            double mb = size / (double)(1048576);
            double gb = size / (double)(1073741824);
            double tb = size / (double)(1099511627776);

            if (size < 1024)
                _sRetVal.Append(FormatNum((double)size) + " " + Resources.size_bytes);
            else if (kb < 1024)
                _sRetVal.Append(FormatNum(kb) + " " + Resources.size_Kb);
            else if (mb < 1024)
                _sRetVal.Append(FormatNum(mb) + " " + Resources.size_Mb);
            else if (gb < 1024)
                _sRetVal.Append(FormatNum(gb) + " " + Resources.size_Gb);
            else
                _sRetVal.Append(FormatNum(tb) + " " + Resources.size_Tb);

            switch (desc)
            {
                case DescSize.Bytes:
                    _sRetVal.AppendFormat(" ({0} {1})", FormatNum((double)size), Resources.size_bytes);
                    return _sRetVal.ToString();
                case DescSize.Kbytes:
                    _sRetVal.AppendFormat(" ({0} {1})", FormatNum(kb), Resources.size_Kb);
                    return _sRetVal.ToString();
                case DescSize.Mbyte:
                    _sRetVal.AppendFormat(" ({0} {1})", FormatNum(mb), Resources.size_Mb);
                    return _sRetVal.ToString();
                case DescSize.GBytes:
                    _sRetVal.AppendFormat(" ({0} {1})", FormatNum(gb), Resources.size_Gb);
                    return _sRetVal.ToString();
                case DescSize.None:
                default:
                    return _sRetVal.ToString();
            }
        }
       
        /// <summary>
        /// Formats a whole number in the same space-grouped style with no decimals.
        /// </summary>
        private static string FormatNum(long num)
        {
            var _format = new global::System.Globalization.NumberFormatInfo();
            _format.NumberGroupSeparator = " ";
            _format.NumberDecimalDigits = 0;

            return num.ToString("N", _format);
        }

        /// <summary>
        /// Formats with two decimals and a space as the group separator, then strips zeros. For
        /// example, "1.50" becomes "1.5", and "1.00" becomes "1.0" and then "1", because the second
        /// step drops the decimal point too.
        /// </summary>
        private static string FormatNum(double num)
        {
            var _format = new global::System.Globalization.NumberFormatInfo();
            _format.NumberGroupSeparator = " ";
            _format.NumberDecimalDigits = 2;
            string re = num.ToString("N", _format);

            if (re[re.Length - 1] == '0')
            {
                re = re.Substring(0, re.Length - 1);
            }
            else
            {
                return re;
            }

            if (re[re.Length - 1] == '0')
            {
                re = re.Substring(0, re.Length - 2);
            }

            return re;
        }

        /// <summary>
        /// Multiplies by 1024 raised to the difference of the enum values. So 2 in Mbyte to Kbytes
        /// is 2 × 1024^(3 − 2) = 2048, and 2048 in Kbytes to Mbyte is 2048 × 1024^(−1) = 2. None on
        /// either side yields NaN.
        /// </summary>
        public static double ConvertFileSize(double sourceSize, DescSize sourceFormat, DescSize destFormat)
        {
            if (sourceFormat == DescSize.None || destFormat == DescSize.None) return double.NaN;
            return sourceSize * Math.Pow(1024, (Convert.ToInt16(sourceFormat) - Convert.ToInt16(destFormat)));
        }
    }
}

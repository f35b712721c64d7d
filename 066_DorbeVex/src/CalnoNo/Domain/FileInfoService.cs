using System.Collections;

using DorbeVex.Common;

namespace CalnoNo.Domain
{
	/// <summary>
	/// Класс для предоставление дополнительной информации о файлах на диске:
	/// Тип файла
	/// Размер файла в разных классификациях (kb, mb, gb, byte)
	/// </summary>
	public sealed class FileInfoService
	{		
		/// <summary>
		/// Таблица ассоциаций имя_файла - тип_файла
        /// </summary>
		private static Hashtable tbl_filename_Type = new Hashtable();
		
		/// <summary>
		/// Таблица ассоциаций разрешение - тип_файла
		/// </summary>
		private static Hashtable tbl_ext_Type = new Hashtable();

		private FileInfoService()
		{
		}
		
		/// <summary>
		/// Определить тип файла по имени
		/// </summary>
		/// <param name="filename">Имя файла</param>
		/// <returns>Тип файла</returns>
		public static string TypeOfFile_ByFileName(string filename)
		{			
			// Быстрее получить ранее кешированное значение,
			// чем опять его получать из ImageService.GetIconInfo
			if (!tbl_filename_Type.ContainsKey(filename))
			{
				// Results are cached per name forever, including empty strings, so later changes
				// on disk are not seen.
				string type = ImageService.GetIconInfo(filename, 
					ImageService.SHGFI.TYPENAME).szTypeName;
				
				// An empty type name leads to a second query that uses the file attributes without
				// requiring the file to exist.
				if (type == string.Empty)
					type = ImageService.GetIconInfo(filename, 
					ImageService.SHGFI.TYPENAME | ImageService.SHGFI.USEFILEATTRIBUTES).szTypeName;

				tbl_filename_Type.Add(filename, type);
				return type;
			}
			
			return (string)tbl_filename_Type[filename];
		}
		
		
		/// <summary>
        /// Определить тип файла по расширению файла
		/// </summary>
		/// <param name="ext">Расширение файла</param>
		/// <returns>Тип файла</returns>
		public static string TypeOfFile_ByFileExt(string ext)
		{
			// Быстрее получить ранее кешированное значение,
			// чем опять его получать из ImageService.GetIconInfo
			if (!tbl_ext_Type.ContainsKey(ext))
			{
				// Asks by extension only with a leading dot, and never touches the disk.
				string type = ImageService.GetIconInfo("."+ext, 
				                            ImageService.SHGFI.TYPENAME | ImageService.SHGFI.USEFILEATTRIBUTES).szTypeName;
				tbl_ext_Type.Add(ext, type);
				return type;
			}
			
			return (string)tbl_ext_Type[ext];
		}
		

		/// <summary>
        /// Определить размер файла byte
		/// </summary>
		/// <param name="size">Размер</param>
		/// <returns>Размер файла</returns>
		public static string SizeOfFile(long size)
		{
			return SizeOfFile(size, DescSize.None);
		}

		
		/// <summary>
		/// Определить размер файла byte
		/// </summary>
		/// <param name="size">Размер</param>
		/// <param name="desc">Показать опиание к размеру</param>
		/// <returns>Размер файла</returns>
		public static string SizeOfFile(long size, DescSize desc)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			
			// Example: 1536 bytes gives tKb 1.5 and is shown as "1.5" in kilobytes.
			double tKb = (double)size / 1024;
			double tMb = (double)size / 1048576;
			double tGb = (double)size / 1073741824;
			double tTb = (double)size / 1099511627776;
			
			// Each unit is used below 1024 of that unit; at 1024 GB and above, terabytes are used.
			if (size < 1024)
			{
				sb.Append(FormatNum(size) + " " + Resources.size_bytes);
			}
			else if (tKb < 1024)
            {
				sb.Append(FormatNum(tKb)+ " " + Resources.size_Kb);	
			}
			else if (tMb < 1024)
            {
				sb.Append(FormatNum(tMb)+ " " + Resources.size_Mb);
			}
			else if (tGb < 1024)
            {
				sb.Append(FormatNum(tGb)+ " " + Resources.size_Gb);
			}
			else
            {
				sb.Append(FormatNum(tTb)+ " " + Resources.size_Tb);
			}
			
			// The optional part appends the same size in a fixed unit, for example "1.5 Kb (1 536
			// bytes)".
			switch (desc)
			{
				case DescSize.Bytes:
					sb.AppendFormat(" ({0} {1})", FormatNum(size), Resources.size_bytes);
					return sb.ToString();
				case DescSize.Kbytes:
					sb.AppendFormat(" ({0} {1})", FormatNum(tKb), Resources.size_Kb);
					return sb.ToString();
				case DescSize.Mbyte:
					sb.AppendFormat(" ({0} {1})", FormatNum(tMb), Resources.size_Mb);
					return sb.ToString();
				case DescSize.GBytes:
					sb.AppendFormat(" ({0} {1})", FormatNum(tGb), Resources.size_Gb);
					return sb.ToString();
				default:
					return sb.ToString();
			}
		}
		
		
		/// <summary>
		/// Индикатор отображения описания к размеру файла
		/// </summary>
		public enum DescSize
        {
            /// <summary>
            /// None
            /// </summary>
			None,

            /// <summary>
            /// Bytes
            /// </summary>
            Bytes,

            /// <summary>
            /// Kilobytes
            /// </summary>
            Kbytes,

            /// <summary>
            /// Megabytes
            /// </summary>
            Mbyte,

            /// <summary>
            /// Gigabytes
            /// </summary>
            GBytes
		}
		
		/// <summary>
		/// Форматирует количество
		/// </summary>
		/// <param name="num">Количество</param>
		/// <returns>Форматированное количество</returns>
		private static string FormatNum(long num)
		{
			System.Globalization.NumberFormatInfo format = new System.Globalization.NumberFormatInfo();
			// Groups thousands with a space regardless of the current culture.
			format.NumberGroupSeparator = " ";
			format.NumberDecimalDigits = 0;
			return (num.ToString("N", format));
		}
		
		/// <summary>
		/// Форматирует количество
		/// </summary>
		/// <param name="num">Количество</param>
		/// <returns>Форматированное количество</returns>
		private static string FormatNum(double num)
		{
			System.Globalization.NumberFormatInfo format = new System.Globalization.NumberFormatInfo();
			format.NumberGroupSeparator = " ";
			format.NumberDecimalDigits = 2;
			string s = num.ToString("N", format);
			
			// Trims trailing zeros of the two decimals: "2.50" becomes "2.5" and "2.00" becomes
			// "2".
			if (s[s.Length-1] == '0') s = s.Substring(0,s.Length-1);
			else return s;
			
			// Drops the remaining zero and the decimal separator together.
			if (s[s.Length-1] == '0') s = s.Substring(0,s.Length-2);
			
			return s;
		}
	}
}

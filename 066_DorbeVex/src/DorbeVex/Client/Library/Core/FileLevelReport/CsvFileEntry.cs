using System;
using System.Globalization;
using VALSAFEN.Client.Core.Tools;

namespace DorbeVex.Client.Library.Core.FileLevelReport
{
    /// <summary>
    /// One row of a file-level report: the file, its modify date and size, when the row was made,
    /// its status and details. ToString gives the row in the layout of <see cref="GetHeader"/>.
    /// </summary>
    public class CsvFileEntry
    {
        private const string DateTimeFormat = "yyyy-MM-dd HH-mm-ss";

        public CsvFileEntry(string path, long size, DateTime modifyDate, string status, string details)
        {
            Path = path;
            Size = size;
            ModifyDate = modifyDate;
            EventDate = SystemClock.Now;
            Status = status;
            Details = details;
        }

        private readonly string Path;
        private readonly long Size;
        private readonly DateTime ModifyDate;
        private readonly DateTime EventDate;
        private readonly string Status;
        private readonly string Details;

        private static string Separator
        {
            get { return CultureInfo.CurrentCulture.TextInfo.ListSeparator; }
        }

        public static string GetHeader()
        {
            return string.Join(Separator, "\"Path\"", "\"Modify Date\"", "\"Size\"", "\"Backup Start Date\"", "\"Status\"", "\"Details\"");
        }

        public override string ToString()
        {
            return string.Join(Separator, "\"" + Path + "\"", ModifyDate.ToString(DateTimeFormat), Size.ToString(CultureInfo.InvariantCulture),
                EventDate.ToString(DateTimeFormat), Status, Details);
        }
    }
}

/*
 * Writes report rows to a file, appending to it if it already exists and creating it otherwise,
 * one line per row. The file is closed again after each call.
 */
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;

using System.Collections.Generic;

namespace DorbeVex.Client.Library.Core.CsvFileReport
{
    public class CsvFileReportWriter : ICsvFileReportWriter
    {
        public CsvFileReportWriter()
        {
        }

        public void Write(string path, IEnumerable<string> lines)
        {
            Guard.AgainstNullOrEmpty(path, nameof(path));
            Guard.AgainstNull(lines, nameof(lines));

            // Because the file is reopened and closed on every call, each batch from
            // CsvFileReportBase lands after the previous one.
            using (var keepOpen = File.Exists(path) ? File.AppendText(path) : File.CreateText(path))
            {
                foreach (var line in lines)
                    keepOpen.WriteLine(line);
            }
        }
    }
}

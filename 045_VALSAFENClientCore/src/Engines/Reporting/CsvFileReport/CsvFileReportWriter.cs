/*
 * Writes lines to a CSV file through the Alphaleonis.Win32.Filesystem File API, one line per item,
 * creating the file when it is absent.
 */
using Alphaleonis.Win32.Filesystem;
using System.Collections.Generic;
using System;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    public class CsvFileReportWriter : ICsvFileReportWriter
    {
        public void Write(string path, IEnumerable<string> lines)
        {
            Guard.AgainstNullOrEmpty(path, "path");
            Guard.AgainstNull(lines, "lines");

            // Existing reports grow by appending, so repeated calls add to the same file.
            using (var sw = File.Exists(path)?File.AppendText(path):File.CreateText(path))
            {
                foreach (var l in lines)
                {
                    sw.WriteLine(l);
                }
            }
        }
    }
}

/*
 * Writes a CSV report file: one call creates it with a header line, and later calls append entry
 * lines to it. I/O failures in either call are logged and swallowed rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.Core.FileLevelReport
{
    public class FileLevelReportWriter : IFileLevelReportWriter
    {
        public IEnumerable<CsvFileEntry> Write(string path, List<CsvFileEntry> items)
        {
            var result = new List<CsvFileEntry>();

            try
            {
                // Opens in append mode with UTF-8, so the header comes from an earlier WriteHeader
                // call, which creates or overwrites the file. The returned list holds only the
                // entries written before any exception, so callers can see how far writing got.
                using (StreamWriter writer = new StreamWriter(path, true, Encoding.UTF8))
                {
                    foreach (CsvFileEntry item in items.ToArray())
                    {
                        writer.WriteLine(item);
                        result.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                SysLog.Error(ex);
            }

            return result;
        }

        public void WriteHeader(string path)
        {
            try
            {
                File.WriteAllLines(path, new[] {
                     CsvFileEntry.GetHeader()
                }, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                SysLog.Error(ex);
            }
        }
    }
}

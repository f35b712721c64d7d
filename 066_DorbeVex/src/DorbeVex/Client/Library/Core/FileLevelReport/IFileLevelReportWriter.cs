/*
 * Contract for writing a header and lists of CSV file entries to a report path.
 */
using System.Collections.Generic;

namespace DorbeVex.Client.Library.Core.FileLevelReport
{
    public interface IFileLevelReportWriter
    {
        IEnumerable<CsvFileEntry> Write(string path, List<CsvFileEntry> items);
        void WriteHeader(string path);
    }
}

/*
 * Writes a sequence of text lines as a CSV report to the given path.
 */
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    public interface ICsvFileReportWriter
    {
        void Write(string path, IEnumerable<string> lines);
    }
}

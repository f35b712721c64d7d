/*
 * Writes a sequence of text lines to the file at the given path.
 */
namespace DorbeVex.Client.Library.Core.CsvFileReport
{
    using System.Collections.Generic;

    public interface ICsvFileReportWriter
    {
        void Write( string path, IEnumerable<string> lines ); 
    }
}

/*
 * Takes a BackupType and a keepLast count to retain CSV file reports of that type.
 */
namespace DorbeVex.Client.Library.Core.CsvFileReport
{
    using DorbeVex.ObraLio.Contracts;

    public interface ICsvFileReportRetention
    {
        void Keep( BackupType retentType, int keepLast );
    }
}

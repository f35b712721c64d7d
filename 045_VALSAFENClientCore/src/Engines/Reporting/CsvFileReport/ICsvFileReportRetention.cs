using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Reporting.CsvFileReport
{
    public interface ICsvFileReportRetention
    {
        /// <summary>
        /// Deletes old CSV reports
        /// </summary>
        /// <param name="retentType">Backup type</param>
        /// <param name="keepLast">Count report for deletion</param>
        void Keep(BackupType retentType, int keepLast);
    }
}

using VALSAFEN.Contracts.Pelnotia.EmailRelay;

namespace DorbeVex.ObraLio
{
    /// <summary>
    /// Extends the plain e-mail contract with the backup name and a way to build the send request.
    /// </summary>
    public interface IBackupEmailReport : IEmail
    {
        /// <summary>
        /// Name of the backup, like "Daily Backup".
        /// </summary>
        string BackupName { get; set; }

        /// <summary>
        /// Gets a request to send a backup report.
        /// </summary>
        SendBackupReportRequest GetSendBackupReportRequest();
    }
}

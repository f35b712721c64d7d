/*
 * Backup report email that carries a backup name and builds the relay request used to send it.
 */
using VALSAFEN.Contracts.Pelnotia.EmailRelay;

namespace VALSAFEN.Client.Core.Engines.Reporting.Mail
{
    public interface IBackupEmailReport : IEmail
    {
        string BackupName { get; set; }
        SendBackupReportRequest GetSendBackupReportRequest();
    }
}

/*
 * Data contract with a flag for sending an email report and the address that reports go to.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class EmailReportSettingsContract
    {
        [DataMember]
        public bool SendEmailReport { get; set; }

        [DataMember]
        public string EmailForReports { get; set; }
    }
}

/*
 * Holds bare-metal backup settings: source volumes, a destination path with its credentials,
 * separate incremental and full schedules, and retention and upload options. No member is
 * required, so any of them may be absent and take its default.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Pelnotia.DataContracts.Shedule;

    [DataContract(Namespace = "vendor.example")]
    public class BareMetalSettings
    {
        /// <summary>
        /// Each volume is one char; DataContractSerializer writes a char as its numeric code, not
        /// as a letter.
        /// </summary>
        [DataMember]
        public List<char> SourceVolumes { get; set; }

        [DataMember]
        public string DestinationPath { get; set; }

        [DataMember]
        public string DestinationPathUserName { get; set; }

        [DataMember]
        public string DestinationPathPasswordEncrypted { get; set; }

        [DataMember]
        public BackupSchedule IncrementalBackupSchedule { get; set; }

        [DataMember]
        public BackupSchedule FullBackupSchedule { get; set; }

        [DataMember]
        public int? DeleteVersionsOlderThanDays { get; set; }

        [DataMember]
        public bool SkipUploadToCloud { get; set; }

        [DataMember]
        public bool AutoConsolidateIncrementals { get; set; }
    }
}

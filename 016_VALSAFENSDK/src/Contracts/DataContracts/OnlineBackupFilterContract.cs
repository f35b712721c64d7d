/*
 * Include and exclude filters for online backup, where each side has an enable flag plus separate
 * pattern strings for files and for folders.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class OnlineBackupFilterContract
    {
        [DataMember]
        public bool IncludeFilterEnabled { get; set; }

        [DataMember]
        public string IncludeFilesFilter { get; set; }

        [DataMember]
        public string IncludeFoldersFilter { get; set; }

        /// <summary>
        /// The exclude side has its own switch, so include and exclude filtering can be turned on
        /// independently.
        /// </summary>
        [DataMember]
        public bool ExcludeFilterEnabled { get; set; }

        [DataMember]
        public string ExcludeFilesFilter { get; set; }

        [DataMember]
        public string ExcludeFoldersFilter { get; set; }
    }
}

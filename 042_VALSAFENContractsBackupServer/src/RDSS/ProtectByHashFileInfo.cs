using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    /// <summary>
    /// Explicit namespace keeps this type distinct from same-named types in other contracts;
    /// changing it breaks existing clients.
    /// </summary>
    [DataContract(Namespace = "http://www.mirinix.com.au/protect/", Name = "ProtectByHashFileInfo")]
    public class ProtectByHashFileInfo
    {
        /// <summary>
        /// The index of the file in the server API call
        /// </summary>
        [DataMember(IsRequired = true)]
        public int Index { get; set; }

        /// <summary>
        /// The name of the file in its current (i.e. client) location, displayed to the user
        /// </summary>
        [DataMember(IsRequired = true)]
        public string ClientFileName { get; set; }

        [DataMember(IsRequired = true)]
        public string ClientFolderPath { get; set; }

        /// <summary>
        /// Size in bytes as a 64-bit value, so files over 2 GB fit.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Int64 ClientFileSize { get; set; }

        /// <summary>
        /// As a DateTime in UTC
        /// </summary>
        [DataMember(IsRequired = true)]
        public DateTime ClientFileMofifyDateUtc { get; set; }

        [DataMember(IsRequired = true)]
        public string ClientFileHash { get; set; }

        /// <summary>
        /// The file's type (raw or compressed)
        /// If not specified, the original non-encoded format will be assumed
        /// </summary>
        [DataMember]
        public BackupType BackupType { get; set; }
    }
}

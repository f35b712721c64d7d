using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    /// <summary>
    /// Shares the protect namespace with ProtectByHashFileInfo; the explicit Name and Namespace
    /// define the wire contract.
    /// </summary>
    [DataContract(Namespace = "http://www.mirinix.com.au/protect/", Name = "ProtectFileInfo")]
    public class ProtectFileInfo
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
        /// The last baseline (if any) that was recorded for this file on 
        /// the server, in which case it works as the unique key for the baseline
        /// </summary>
        [DataMember]
        // It must be Nullable<Int64> and not Int64 for webservice compatibility
        public Int64? ServerBaselineId { get; set; }

        /// <summary>
        /// For convenience the should track the hash of the baseline on its SystemDataStorage
        /// </summary>
        [DataMember(IsRequired = false)]
        // We need this to be not null, because we most probably sending it, if we do not have it, baseline is not created and we receive ErrorBaselineCreationFailed for the file description
        public string ClientBaselineFileHash { get; set; }

        /// <summary>
        /// The name of the file in its destination location, which is displayed to the user on 
        /// recovery list pages etc.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string ServerFileName { get; set; }

        /// <summary>
        /// The directory where the file is to be protected
        /// </summary>
        [DataMember(IsRequired = true)]
        public string ServerFolderPath { get; set; }

        /// <summary>
        /// Server-side size is sent separately from ClientFileSize because the stored form can
        /// differ from the client file.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Int64 ServerFileSize { get; set; }

        /// <summary>
        /// Optional; an omitted value deserializes as 0.
        /// </summary>
        [DataMember]
        public int ServerFileCrc { get; set; }

        /// <summary>
        /// The file's type (raw or compressed)
        /// If not specified, the original non-encoded format will be assumed
        /// </summary>
        [DataMember]
        public BackupType BackupType { get; set; }
    }
}

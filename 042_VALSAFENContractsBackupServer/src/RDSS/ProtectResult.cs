using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Namespace = "http://www.mirinix.com.au/protect/", Name = "ProtectFileInfoResult")]
    public class ProtectFileInfoResult
    {
        /// <summary>
        /// Optional on the wire; null when no baseline id was given.
        /// </summary>
        [DataMember]
        // It must be Nullable<Int64> and not Int64 for webservice compatibility
        public Int64? BaselineId { get; set; }

        [DataMember(IsRequired = true)]
        public int Index { get; set; } // Same id as was provided in the request 

        /// <summary>
        /// Same as BaselineId but not exposed to clients.  Used between this
        /// proxy method and the ProtectCallLogic object on the server.
        /// </summary>
        [IgnoreDataMember]
        // It must be Nullable<Int64> and not Int64 for webservice compatibility
        public Int64? InternalBaselineId { get; set; }

        [DataMember(IsRequired = true)]
        public ProtectFileStatus Status { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
    }


    [DataContract(Namespace = "http://www.mirinix.com.au/protect/", Name = "ProtectResult")]
    public class ProtectResult
    {
        [DataMember(IsRequired = true)]
        public ProtectResultEnum Result { get; set; }

        /// <summary>
        /// One result per request file, matched by Index.
        /// </summary>
        [DataMember(IsRequired = true)]
        public ProtectFileInfoResult[] Files { get; set; }
    }
}

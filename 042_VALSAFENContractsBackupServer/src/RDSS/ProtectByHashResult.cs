using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Namespace = "http://www.mirinix.com.au/protect/", Name = "ProtectByHashFileInfoResult")]
    public class ProtectByHashFileInfoResult
    {
        /// <summary>
        /// Optional on the wire; null when no baseline id was given.
        /// </summary>
        [DataMember]
        // It must be Nullable<Int64> and not Int64 for webservice compatibility
        public Int64? BaselineId { get; set; }

        [DataMember(IsRequired = true)]
        public int Index { get; set; } // Same id as was provided in the request 
        
        [DataMember(IsRequired = true)]
        public ProtectByHashFileStatus Status { get; set; }


        /// <summary>
        /// Same as BaselineId but not exposed to clients.  Used between this
        /// proxy method and the ProtectCallLogic object on the server.
        /// </summary>
        [IgnoreDataMember]
        // It must be Nullable<Int64> and not Int64 for webservice compatibility
        public Int64? InternalBaselineId { get; set; }

        /// <summary>
        /// The current hash of the baseline
        /// </summary>
        /// <remarks>
        /// If no baseline has been created by the server an EMPTY string is 
        /// returned (String.Empty).
        /// </remarks>
        [DataMember(IsRequired = false)]
        public string BaselineHash { get; set; }
               
        /// <summary>
        /// Optional; may be null when there is no error.
        /// </summary>
        [DataMember]
        public string ErrorMessage { get; set; }
    }

    [DataContract(Namespace = "http://www.mirinix.com.au/protect/", Name = "ProtectByHashResult")]
    public class ProtectByHashResult
    {
        [DataMember(IsRequired = true)]
        public ProtectResultEnum Result { get; set; }

        /// <summary>
        /// One result per request file, matched by Index.
        /// </summary>
        [DataMember(IsRequired = true)]
        public ProtectByHashFileInfoResult[] Files { get; set; }
    }
}

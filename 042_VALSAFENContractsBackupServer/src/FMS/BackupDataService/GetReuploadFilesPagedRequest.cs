/*
 * Filtered, sorted and paged query for re-upload entries of one user. Only the user name, the
 * not-uploaded flag and the two paging values are required. The system, file name, the created and
 * protected date ranges and the sort expression are optional and may stay null.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [DataContract(Name = "GetReuploadFilesPagedRequest", Namespace = "filevault.example")]
    public class GetReuploadFilesPagedRequest
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = false)]
        public string SystemName { get; set; }

        [DataMember(IsRequired = false)]
        public string FileName { get; set; }

        /// <summary>
        /// A required bool, so the caller must always state the choice, and a missing element fails
        /// deserialization.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool OnlyNotUploaded { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime? FromCreatedDate { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime? ToCreatedDate { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime? FromProtectedDate { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime? ToProtectedDate { get; set; }

        [DataMember(IsRequired = true)]
        public int PageIndex { get; set; }

        [DataMember(IsRequired = true)]
        public int PageSize { get; set; }

        /// <summary>
        /// Free-form text. This contract does not define which expressions are accepted.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SortExpression { get; set; }
    }
}

/*
 * Describes the request and result of a call that emails a backup report. The request carries
 * addressing, a subject and a body, values for the body's placeholders and the run's
 * BackupStatistics; the result carries only a MethodResult. The request-side types use a different
 * data-contract namespace from the result, so each must keep its own namespace for existing
 * callers to stay compatible.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.EmailRelay
{
    [DataContract(Namespace = "http://www.datavault.example/Utilities/")]
    public class BodyBuildParams
    {
        [DataMember]
        public string HeaderBgColor { get; set; }

        [DataMember]
        public string AppCaption { get; set; }

        [DataMember]
        public string LogoUrl { get; set; }

        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string BackupName { get; set; }
    }

    [DataContract(Namespace = "http://www.datavault.example/Utilities/")]
    public class FailTypeInfo
    {
        [DataMember]
        public string FailType { get; set; }

        [DataMember]
        public long TotalCountOfMessages { get; set; }

        /// <summary>
        /// Can arrive null when the element is absent, because DataContractSerializer creates the
        /// object without running constructors or initializers.
        /// </summary>
        [DataMember]
        public List<string> TopMessages { get; set; }
    }

    [DataContract(Namespace = "http://www.datavault.example/Utilities/")]
    public class SendBackupReportRequest : IAuthTokenHolder
    {
        [DataMember]
        public string AuthenticationToken { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string To { get; set; }

        [DataMember]
        public string From { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Body { get; set; }

        [DataMember]
        public bool IsBodyHtml { get; set; }

        [DataMember]
        public BodyBuildParams BodyPlaceHolders { get; set; }

        [DataMember]
        public BackupStatistics Statistics { get; set; }
    }

    /// <summary>
    /// XmlType repeats the DataContract namespace, so XmlSerializer and DataContractSerializer
    /// agree on it; changing only one attribute makes the two disagree.
    /// </summary>
    [DataContract(Namespace = "datavault.example")]
    [XmlType(Namespace = "datavault.example")]
    public class SendBackupReportResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }
    }
}

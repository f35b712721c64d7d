/*
 * Answers a retention report request with a MethodResult and sets the same namespace for both
 * DataContractSerializer and XmlSerializer.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.EmailRelay
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Shared;

    [DataContract(Namespace = "vendor.example")]
    [XmlType(Namespace = "vendor.example")]
    public class SendAccountCloudRetentionPolicyReportResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }
    }
}

/*
 * Answers a cleanup report request with a MethodResult; XmlType gives XmlSerializer the same
 * namespace that DataContract gives DataContractSerializer.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.EmailRelay
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Shared;

    [DataContract(Namespace = "vendor.example")]
    [XmlType(Namespace = "vendor.example")]
    public class SendAccountCleanupReportResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }
    }
}

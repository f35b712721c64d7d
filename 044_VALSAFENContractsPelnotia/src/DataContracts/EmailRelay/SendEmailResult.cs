/*
 * Answers a send email request with a MethodResult; both serializer attributes set the same
 * namespace.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.EmailRelay
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using VALSAFEN.Contracts.Shared;

    [DataContract(Namespace = "vendor.example")]
    [XmlType(Namespace = "vendor.example")]
    public class SendEmailResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }
    }
}

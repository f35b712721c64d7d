/*
 * Asks for an email built from a template code and key and value parameters, for the entity given
 * by EntityId, which defaults to 0 when absent.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.EmailRelay
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/Utilities/")]
    public class SendEmailRequest
    {
        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public string EmailTemplateCode { get; set; }

        [DataMember]
        public EmailParameter[] Parameters { get; set; }
    }
}

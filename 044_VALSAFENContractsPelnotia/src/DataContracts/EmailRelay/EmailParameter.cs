/*
 * One key and value pair passed in SendEmailRequest.Parameters; both strings are optional and may
 * be null.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.EmailRelay
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://www.vendor.example/Utilities/")]
    public class EmailParameter
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}

/*
 * Footer lookup reply: a result code plus the details, which stay null when the element is absent.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Entity
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetClientFooterDetailsResult
    {
        [DataMember]
        public GetClientFooterDetailsResultEnum Result { get; set; }

        [DataMember]
        public ClientFooterDetails ClientFooterDetails { get; set; }
    }
}

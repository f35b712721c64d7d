/*
 * Names, by its login, the account whose server auth token expired.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class ServerAuthTokenExpiredContract
    {
        [DataMember]
        public string AccountLogin { get; set;}
    }
}

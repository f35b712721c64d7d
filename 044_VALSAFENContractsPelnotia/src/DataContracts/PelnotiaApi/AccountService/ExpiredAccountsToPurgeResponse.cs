/*
 * Lists the user names returned for the purge range; the array may be null.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    using System.Runtime.Serialization;

    [DataContract]
    public class ExpiredAccountsToPurgeResponse
    {
        [DataMember]
        public string[] Usernames { get; set; }
    }
}

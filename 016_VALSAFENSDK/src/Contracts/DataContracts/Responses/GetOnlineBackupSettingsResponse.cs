/*
 * Settings is optional on the wire, so a reply without it deserializes with Settings left null.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetOnlineBackupSettingsResponse
    {
        [DataMember(IsRequired = false)]
        public OnlineBackupSettingsContract Settings { get; set; }
    }
}

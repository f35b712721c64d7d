/*
 * Submits online backup settings through the job request base; Settings is required, and its
 * ProtectFileset is required too.
 */
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class SetOnlineBackupSettingsRequest : RunJobRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public OnlineBackupSettingsContract Settings { get; set; }
    }
}

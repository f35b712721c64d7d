/*
 * Result of removing online backup settings, where IsWarning flags a warning whose text is in
 * WarningDetails.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class RemoveOnlineBackupSettingsResponse
    {
        [DataMember]
        public bool IsWarning { get; set; }

        [DataMember]
        public string WarningDetails { get; set; }
    }
}

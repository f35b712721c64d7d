/*
 * Holds the fileset an online backup protects and any network shares; ProtectFileset is required,
 * so a null value cannot be serialized.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [DataContract]
    public class OnlineBackupSettingsContract
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public FilesetContract ProtectFileset { get; set; }

        [DataMember] public NetShareContract[] NetShares { get; set; }
    }
}

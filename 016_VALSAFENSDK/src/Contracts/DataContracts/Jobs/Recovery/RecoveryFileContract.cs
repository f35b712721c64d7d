/*
 * A recovery tree leaf that points to one stored file version.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery
{
    [DataContract]
    public class RecoveryFileContract : RecoveryItemContract
    {
        [DataMember] public FileVersionContract FileVersion { get; set; }
    }
}

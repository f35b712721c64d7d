/*
 * Leaf of a recovery tree that names one file and the version to restore.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Recovery
{
    [DataContract]
    public class RecoveryFileContract: RecoveryItemContract
    {
        [DataMember]
        public FileVersionContract FileVersion { get; set; }
    }
}

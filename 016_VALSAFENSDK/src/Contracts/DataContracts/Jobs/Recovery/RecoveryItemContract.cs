/*
 * Base node of the recovery tree, keyed by path; its KnownType list lets directory and file nodes
 * replace it when serialized.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery
{
    [DataContract]
    [KnownType(typeof(RecoveryDirectoryContract))]
    [KnownType(typeof(RecoveryFileContract))]
    public class RecoveryItemContract
    {
        [DataMember] public string Path { get; set; }
    }
}

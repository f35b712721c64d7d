/*
 * Base item of a recovery tree, holding a path. KnownType lets directory and file items
 * deserialize as their own types.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Recovery
{
    [DataContract]
    [KnownType(typeof(RecoveryDirectoryContract))]
    [KnownType(typeof(RecoveryFileContract))]
    public class RecoveryItemContract
    {
        [DataMember]
        public string Path { get; set; }
    }
}

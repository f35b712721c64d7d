/*
 * Recovery item with no members beyond the path it inherits.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Recovery
{
    [DataContract]
    public class RecoverySystemContract: RecoveryItemContract
    {
    }
}

/*
 * A recovery item subtype that adds nothing to the base path.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery
{
    [DataContract]
    public class RecoverySystemContract : RecoveryItemContract
    {
    }
}

/*
 * A job session subtype with no members beyond the common session fields.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class RunUpdateHDMJobSessionContract : JobSessionContract
    {
    }
}

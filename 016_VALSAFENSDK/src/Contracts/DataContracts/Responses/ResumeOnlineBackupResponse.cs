/*
 * Response contract with no data members, so it serializes as an empty element.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class ResumeOnlineBackupResponse
    {
    }
}

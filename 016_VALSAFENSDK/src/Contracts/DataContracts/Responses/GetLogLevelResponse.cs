/*
 * Carries a log level, which here is optional and always emitted.
 */
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetLogLevelResponse
    {
        [DataMember] public LogLvlContract Level { get; set; }
    }
}

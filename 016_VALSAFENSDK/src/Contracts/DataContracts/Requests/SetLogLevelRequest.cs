/*
 * Sets the log level; Level is required and defaults are not emitted, so the enum's default value
 * cannot be serialized.
 */
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class SetLogLevelRequest: AuthorizedRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public LogLvlContract Level { get; set; }
    }
}

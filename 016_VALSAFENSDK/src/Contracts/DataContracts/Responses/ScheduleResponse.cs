/*
 * Result of a schedule operation that reuses BooleanResponse.Result and adds no members of its
 * own.
 */
namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [System.Runtime.Serialization.DataContract]
    public class ScheduleResponse : BooleanResponse
    {
    }
}

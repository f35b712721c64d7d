/*
 * Empty trigger base; KnownType lets the logon, startup and calendar triggers deserialize as their
 * own types.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    [KnownType(typeof(AtLogonTrigger))]
    [KnownType(typeof(AtStartupTrigger))]
    [KnownType(typeof(CalendarTrigger))]
    public class Trigger
    {
    }
}

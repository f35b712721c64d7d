/*
 * Trigger with no members, marking a run at system startup.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public class AtStartupTrigger
    {
    }
}

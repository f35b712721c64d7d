using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events
{
    /// <summary>
    /// Account settings policy is downloaded, parsed and applied
    /// </summary>
    public class PolicyApplied : Event
    {
    }
}

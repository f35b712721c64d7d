/*
 * Bus event raised with one int to Action<int> subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events
{
    public class ProgressPercent : Event<int>
    {
    }
}

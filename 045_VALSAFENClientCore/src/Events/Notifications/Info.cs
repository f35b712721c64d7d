/*
 * Bus event carrying one string to info notification subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.Notifications
{
    public class Info : Event<string> { }
}

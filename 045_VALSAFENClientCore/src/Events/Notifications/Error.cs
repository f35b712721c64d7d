/*
 * Bus event carrying one string to error notification subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.Notifications
{
    public class Error : Event<string> { }
}

/*
 * Bus event carrying one string to warning notification subscribers.
 */
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.Notifications
{
    public class Warn : Event<string> { }
}

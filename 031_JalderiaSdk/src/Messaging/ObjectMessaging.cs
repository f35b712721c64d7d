/*
 * Names nine object kinds, Policy through Task, which are numbered 0 to 8 in declaration order.
 */
namespace Jalderia.Sdk.Messaging
{
    public enum ObjectMessaging
    {
        Policy,
        PolicyRule,
        Computer,
        NotificationCollector,
        NotificationStream,
        Credential,
        Endpoint,
        Storage,
        Task
    }
}

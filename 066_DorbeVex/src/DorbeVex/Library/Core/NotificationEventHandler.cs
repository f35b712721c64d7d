/*
 * Notification callback whose only argument is the Node passed as sender.
 */
namespace DorbeVex.Library.Core
{
    public delegate void NotificationEventHandler(Node sender);
}

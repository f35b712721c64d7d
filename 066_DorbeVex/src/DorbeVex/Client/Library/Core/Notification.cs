/*
 * Callback signature whose only argument is the DataUnit acting as sender.
 */
using VALSAFEN.Client.Core.Engines.Domain;
namespace DorbeVex.Client.Library.Core
{
    public delegate void NotificationEventHandler(DataUnit sender);
}

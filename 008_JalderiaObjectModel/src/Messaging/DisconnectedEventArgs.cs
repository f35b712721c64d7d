/*
 * Event arguments carrying one read-only computer Guid, set at construction.
 */
using System;

namespace Jalderia.ObjectModel.Messaging
{
    public class DisconnectedEventArgs : EventArgs
    {
        public readonly Guid ComputerId;

        public DisconnectedEventArgs(Guid computerId)
        {
            ComputerId = computerId;
        }
    }
}

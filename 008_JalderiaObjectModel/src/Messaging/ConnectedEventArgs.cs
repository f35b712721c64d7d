using System;

namespace Jalderia.ObjectModel.Messaging
{
    /// <summary>
    /// Raised when a subscription to the computer with ComputerId is made.
    /// </summary>
    public class ConnectedEventArgs : EventArgs
    {
        public readonly Guid ComputerId;

        public ConnectedEventArgs(Guid computerId)
        {
            ComputerId = computerId;
        }
    }
}

/*
 * A message carrying a Disk. Another message replaces it only when the runtime type, component and
 * Disk.Id all match. Clone keeps the same disk and creation time.
 */
using System;
using Jalderia.Common;
using Jalderia.ObjectModel.DataStorage.DiskPool;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class DiskPoolMessage : Message
    {
        public DiskPoolMessage(JalderiaComponentFlag component, MessageOrigin origin, Disk disk) : base(component, origin)
        {
            Disk = disk;
        }

        protected DiskPoolMessage(DiskPoolMessage message) : base(message)
        {
            Disk = message.Disk;
        }

        public Disk Disk { get; set; }

        public override bool ReplaceableBy(Message message)
        {
            // The cast is safe because the base check has already required the same runtime type.
            // Only Disk.Id is compared, not the other members of the disk.
            return base.ReplaceableBy(message) && Disk.Id == ((DiskPoolMessage) message).Disk.Id;
        }

        public override object Clone()
        {
            return new DiskPoolMessage(this);
        }
    }
}

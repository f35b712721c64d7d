/*
 * Message wrapping a JalderiaStorageInfo. Replacement is decided by the base rules plus a match on
 * the storage's id.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class StorageMessage : Message
    {
        public StorageMessage(JalderiaComponentFlag component, MessageOrigin origin, JalderiaStorageInfo storage)
            : base(component, origin)
        {
            Storage = storage;
        }

        /// <summary>
        /// This copy constructor is public, so callers can copy a StorageMessage directly as well
        /// as through Clone.
        /// </summary>
        public StorageMessage(StorageMessage message)
            : base(message)
        {
            Storage = message.Storage;
        }

        public JalderiaStorageInfo Storage { get; private set; }

        public override bool ReplaceableBy(Message message)
        {
            // The cast and the id read run only when the base check has already passed.
            return base.ReplaceableBy(message) && Storage.id == ((StorageMessage)message).Storage.id;
        }

        public override object Clone()
        {
            return new StorageMessage(this);
        }
    }
}

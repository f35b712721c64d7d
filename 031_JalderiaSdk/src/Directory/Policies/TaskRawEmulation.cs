/*
 * Keeps the settings of a raw emulation rule (storage and catalog ids, item and stream names,
 * stream size) and converts them from and to JalderiaRawEmulationRule. Every property access takes
 * the private latch. Each public setter sets IsDirty, which only this class can clear.
 * FromJalderiaRawEmulationRule returns an instance that is not dirty, while
 * ToJalderiaRawEmulationRule checks both names before copying the fields out.
 */
using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    public class TaskRawEmulation
    {
        Guid storageId;
        Guid catalogId;
        string itemName;
        string streamName;
        ulong streamSize;
        bool isDirty;

        public Guid StorageId
        {
            get { lock (latch) return this.storageId; }
            set { lock (latch) { this.storageId = value; IsDirty = true; } }
        }

        public Guid CatalogId
        {
            get { lock (latch) return this.catalogId; }
            set { lock (latch) { this.catalogId = value; IsDirty = true; } }
        }

        public string StreamName
        {
            get { lock (latch) return this.streamName; }
            set { lock (latch) { this.streamName = value; IsDirty = true; } }
        }

        public string ItemName
        {
            get { lock (latch) return this.itemName; }
            set { lock (latch) { this.itemName = value; IsDirty = true; } }
        }

        public ulong StreamSize
        {
            get { lock (latch) return this.streamSize; }
            set { lock (latch) { this.streamSize = value; IsDirty = true; } }
        }

        public bool IsDirty
        {
            get { lock (latch) return this.isDirty; }
            private set { lock (latch) this.isDirty = value; }
        }

        internal static TaskRawEmulation FromJalderiaRawEmulationRule(JalderiaRawEmulationRule jalderiaRule)
        {
            // The initializer assigns in order: the property setters mark the object dirty, and
            // the final IsDirty = false resets it, so a converted rule starts out not dirty.
            // catalogId is written to the field directly, without taking the lock.
            TaskRawEmulation rawEmulation = new TaskRawEmulation()
                {
                    StorageId = jalderiaRule.StorageId,
                    catalogId = jalderiaRule.CatalogId,
                    StreamName = jalderiaRule.StreamName,
                    ItemName = jalderiaRule.ItemName,
                    StreamSize = jalderiaRule.StreamSize,
                    IsDirty = false
                };

            return rawEmulation;
        }

        internal JalderiaRawEmulationRule ToJalderiaRawEmulationRule()
        {
            JalderiaRawEmulationRule jalderiaRule = new JalderiaRawEmulationRule();
            // Whitespace-only names fail too, so an ItemName of "  " throws here. The conversion
            // leaves IsDirty unchanged.
            if (string.IsNullOrWhiteSpace(itemName))
            {
                throw new InvalidOperationException("Item name cannot be null or empty string!");
            }
            if (string.IsNullOrWhiteSpace(streamName))
            {
                throw new InvalidOperationException("Stream name cannot be null or empty string!");
            }

            jalderiaRule.StorageId = storageId;
            jalderiaRule.CatalogId = catalogId;
            jalderiaRule.ItemName = itemName;
            jalderiaRule.StreamName = streamName;
            jalderiaRule.StreamSize = streamSize;
            return jalderiaRule;
        }

        /// <summary>
        /// Initialized together with the other field initializers, before any constructor body
        /// runs, so it exists before the first property access even though it is declared last.
        /// </summary>
        private readonly object latch = new object();
    }
}

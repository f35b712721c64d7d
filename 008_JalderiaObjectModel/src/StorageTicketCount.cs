/*
 * Serializable pair of ticket and stream limits for one storage medium type.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class StorageTicketCount
    {
        public int MaxTicketCount { get; set; }
        public int MaxStreamCount { get; set; }
        public JalderiaStorageMediumType MediumType { get; set; }
    }
}

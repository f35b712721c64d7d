/*
 * Immutable event data for one recovery item: its key, file name, size and destination folder,
 * plus counters for items processed out of total. All values are set in the constructor and are
 * only read afterwards.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class RecoveryItemEventArgs : EventArgs
    {
        public RecoveryItemEventArgs(string key, string fileName, long size, string designationFolder, int itemProcessed, int itemTotal)
        {
            Key = key;
            FileName = fileName;
            Size = size;
            DesignationFolder = designationFolder;
            ItemProcessed = itemProcessed;
            ItemTotal = itemTotal;
        }

        public string FileName { get; }

        public string DesignationFolder { get; }

        public int ItemProcessed { get; }

        public int ItemTotal { get; }

        public string Key { get; }

        public long Size { get; }

    }
}

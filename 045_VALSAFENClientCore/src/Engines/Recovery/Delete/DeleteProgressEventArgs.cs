using System;

namespace VALSAFEN.Client.Core.Engines.Recovery.Delete
{
    /// <summary>
    /// Counts of deleted files and folders so far; ErrorMessage is set when an item failed.
    /// </summary>
    public class DeleteProgressEventArgs : EventArgs
    {
        public int FilesProcessed { get; set; }
        public int FilesTotal { get; set; }
        public int FoldersProcessed { get; set; }
        public int FoldersTotal { get; set; }
        public string ErrorMessage { get; set; }
    }
}

/*
 * Event data carrying a total size as a long, fixed at construction and exposed read-only, plus
 * its handler delegate.
 */
namespace DorbeVex.Client.Library.UI.OldWizards.Online
{
    using System;

    public delegate void ChangeTotalSizeEventHandler(object sender, ChangeTotalSizeEventArgs args);

    public class ChangeTotalSizeEventArgs : EventArgs
    {
        private readonly long totalSize;

        public ChangeTotalSizeEventArgs(long totalSize)
        {
            this.totalSize = totalSize;
        }

        public long TotalSize
        {
            get { return this.totalSize; }

        }
    }
}

using System;
using VALSAFEN.Client.Core.Events.EventBus;

namespace DorbeVex.Client.Library.Events.FileFolder
{
    /// <summary>
    /// File is checked and unchanged during backup process
    /// </summary>
    public class FileUnchanged : Event<string, long, DateTime>
    {
        /// <summary>
        /// The payload holds a string, a long and a DateTime, in that order.
        /// </summary>
        public FileUnchanged()
        {
        }
    }
}

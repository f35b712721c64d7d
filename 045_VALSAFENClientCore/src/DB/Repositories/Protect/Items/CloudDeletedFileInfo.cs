using System;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Items
{
    /// <summary>
    /// The single row of the protect database's Config table: how far the list of files deleted
    /// in the cloud has been read.
    /// </summary>
    public class CloudDeletedFileInfo
    {
        public DateTime CloudDeletedLastDate { get; set; }

        public long CloudDeletedLastId { get; set; }
    }
}

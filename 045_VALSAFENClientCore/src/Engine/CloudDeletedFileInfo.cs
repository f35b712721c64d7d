using System;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Items
{
    /// <summary>
    /// Where the paged list of files deleted in the cloud was last read up to; kept in the protect
    /// database's Config row.
    /// </summary>
    public class CloudDeletedFileInfo
    {
        public DateTime CloudDeletedLastDate { get; set; }

        public long CloudDeletedLastId { get; set; }
    }
}

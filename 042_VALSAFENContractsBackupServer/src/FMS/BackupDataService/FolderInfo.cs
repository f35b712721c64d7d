/*
 * Holds a single folder name and nothing else.
 */
using System;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [Serializable]
    public class FolderInfo
    {
        public string Name { get; set; }
    }
}

/*
 * Describes one backed-up item of a system: its type, file and delta ids, name, size, path, backup
 * date and the client's hash.
 */
using System;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [Serializable]
    public class FileInfo
    {
        public FileItemType Type { get; set; }
        public Int64 FileID { get; set; }
        public string Name { get; set; }
        public Int64 FileSize { get; set; }
        public string SystemName { get; set; }
        public string Path { get; set; }
        public DateTime BackupDate { get; set; }
        public Int64 DeltaDetailsID { get; set; }
        public string ClientFileHash { get; set; }
        /// <summary>
        /// Nullable, so an item with no known modify date carries null instead of
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? FileModifyDate { get; set; }
    }
}

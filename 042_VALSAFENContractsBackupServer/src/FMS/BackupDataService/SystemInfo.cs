/*
 * Holds one system name and nothing else.
 */
using System;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [Serializable]
    public class SystemInfo
    {
        public string SystemName { get; set; }
    }
}

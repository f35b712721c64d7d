/*
 * Plain record for one backup server: its id and cluster id, domain and server names, local IP,
 * active and current-server flags and notes.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService
{
    public class BackupServer
    {
        public int BackupServerID { get; set; }
        public int BackupClusterID { get; set; }
        public string DomainName { get; set; }
        public bool IsActive { get; set; }
        public bool IsCurrentServer { get; set; }
        public string LocalIp { get; set; }
        public string ServerName { get; set; }
        public string Notes { get; set; }
    }
}

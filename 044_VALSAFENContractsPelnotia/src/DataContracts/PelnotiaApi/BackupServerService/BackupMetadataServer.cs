/*
 * Plain record for one backup metadata server: ids for itself, its cluster and the backup server
 * maintaining it, plus a code, a status, database connection details and notes.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService
{
    public class BackupMetadataServer
    {
        public int BackupMetadataServerID { get; set; }
        public int BackupClusterID { get; set; }
        public int MaintainedByBackupServerID { get; set; }
        public string Code { get; set; }
        public BackupMetadataServerStatus Status { get; set; }
        public string DatabaseServer { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseUser { get; set; }
        public string DatabasePassword { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// Builds a short summary that leaves out the database user, password and notes. For
        /// example, ID 7, code M1, server sql01 and name meta give
        /// ID=[7],Code=[M1],Database=[sql01\meta].
        /// </summary>
        public override string ToString()
        {
            return string.Format("ID=[{0}],Code=[{1}],Database=[{2}\\{3}]", BackupMetadataServerID, Code, DatabaseServer, DatabaseName);
        }
    }
}

/*
 * Data contract that adds no members of its own to BackupJobSessionContract.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
	[DataContract]
    public class OnlineBackupJobSessionContract : BackupJobSessionContract
    {

    }
}

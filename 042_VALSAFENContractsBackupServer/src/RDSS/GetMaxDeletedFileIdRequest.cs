/*
 * Adds no members of its own. It sends only what its SecureRequest base defines, under its own
 * contract name.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [DataContract(Name = "GetMaxDeletedFileIdRequest", Namespace = "http://tempuri.org/")]
    public class GetMaxDeletedFileIdRequest : FMS.ClientBackupService.SecureRequest  {		
	}	
}

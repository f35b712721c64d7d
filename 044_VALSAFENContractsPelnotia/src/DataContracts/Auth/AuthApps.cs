/*
 * Unknown comes first, so it is zero and is the default value.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
	public enum AuthApps
	{
		Unknown,

		Dashboard,
		ClientService,
		PublicApi,
		BackupServer,
		Desktop
	}
}

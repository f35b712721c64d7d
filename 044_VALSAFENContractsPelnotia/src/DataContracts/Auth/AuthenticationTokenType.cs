/*
 * Token kinds are numbered from zero in order, so BackupUser is the default.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
	public enum AuthenticationTokenType
	{
		BackupUser,
		ApplicationUser,
		ValsafenSoapUser
	}
}

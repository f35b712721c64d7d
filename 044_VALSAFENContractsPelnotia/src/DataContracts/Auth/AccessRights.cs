/*
 * Numbers are explicit, and Unknown is zero, so an unset field reads as Unknown.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
	public enum AccessRights
	{
		Unknown = 0,
		Default = 1,
		AccessWithoutPassword = 2,
	}
}

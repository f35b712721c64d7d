/*
 * Account authorization states. NotAuthorized is 0, so it is the default value.
 */
namespace DorbeVex.Client.Library.Wizards;

public enum AccountAuthState
{
	NotAuthorized,
	Authorized,
	Mfa,
	Totp
}

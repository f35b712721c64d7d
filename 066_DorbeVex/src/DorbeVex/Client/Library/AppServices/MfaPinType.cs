/*
 * Lists three pin kinds; None, listed first, is the default value.
 */
namespace DorbeVex.Client.Library.AppServices
{
	public enum MfaPinType
	{
		None,
		EmailSms,
		Totp
	}
}

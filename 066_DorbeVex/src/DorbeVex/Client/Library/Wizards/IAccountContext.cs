using System.Collections.Generic;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace DorbeVex.Client.Library.Wizards;

/// <summary>
/// The account a login window or setup wizard signs in to: sign-in with credentials, then the PIN
/// or authenticator step that AuthState asks for, and logout. The login view models (039) call it.
/// </summary>
public interface IAccountContext
{
	AccountAuthState AuthState { get; }

	bool IsAdmin { get; }

	IEnumerable<KeyValuePair<ApplicationType, string>> AvailableApplicationTypes { get; }

	void SignIn(Credentials credentials);

	// A new trial account, signed in to once it is made (039 SignUpViewModel).
	void SignUp(Credentials credentials, SignUpDetails details);

	// The admin sign-in to a backup user's account (039 AdminLoginViewModel, 066 SignInStep).
	void LoginAsAdmin(Credentials adminCredentials, string login);

	RequestPinInfo RequestPin();

	void SignInWithPin(MfaPin pin);

	void Logout();

	// The sign-in step's automatic sign-in choice and the logins offered (066 SignInStep).
	bool IsAutoLogin { get; set; }

	string[] GetAllLogins();
}

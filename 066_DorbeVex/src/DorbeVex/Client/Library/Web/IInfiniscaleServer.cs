/*
 * Account calls on a remote server: a passphrase-hash check, an account-type change that takes the
 * passphrase hash, and a password change.
 */
using DorbeVex.Client.Library.Core.User;

namespace DorbeVex.Client.Library.Web {
	public interface IInfiniscaleServer : IRemoteServer {
		void VerifyPassPhraseHash(string hash);
		void ChangeAccountType(AccountType atype, string passPhraseHash);
		void ChangePassword(string newPassword);
	}
}

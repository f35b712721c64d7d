/*
 * Signs a user in against the client web service and makes the result the current account. It
 * checks connectivity, authenticates, and rejects a failed call, a missing backup server name or
 * an inactive status. It then fetches the account details and disposes the service handle. Only
 * after that is the client bound to the backup server, the local account record created or
 * refreshed, and Global.Account set.
 */
using System.Security.Authentication;
using VALSAFEN.Contracts.Pelnotia;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using DorbeVex.Client.Library.Core;
using DorbeVex.Common;

namespace DorbeVex.Client.Library
{
	public static class AuthManager
	{
		public static Account Authenticate(string login, string password)
		{
			if (!InternetConnection.CheckInternetConnection())
			{
				throw ConnectionException.NoInternetConnection();
			}

			AccountInfo accountInfo;

			// Both service calls share one handle, and an exception thrown inside the block still
			// disposes it.
			using (WebService<IClientService> ws = WS.Init<IClientService>())
			{
				UserAccountStatus accountStatus;
				string backupServerName;

				ResultCode authenticateResult = ws.Service.Authenticate(login, password, out accountStatus, out backupServerName);
				if (!authenticateResult.IsSuccess())
				{
					throw new AuthenticationException(authenticateResult.Description());
				}
				if (string.IsNullOrEmpty(backupServerName))
				{
					throw new AuthenticationException("Account backup server was not specified");
				}
				if (!accountStatus.IsActive())
				{
					// This failure carries the credentials and the rejected status rather than
					// only a message text.
					throw AccountException.BadStatus(new Credentials(login, password), accountStatus);
				}

				GetAccountInfoResult result = ws.Service.GetAccountInfo(new GetAccountInfoRequest
				                                   	{
				                                   		UserName = login,
				                                   		Password = password
				                                   	});
				if (!result.Result.IsSuccess())
				{
					throw new AuthenticationException(result.Result.Description());
				}

				accountInfo = result.AccountInfo;
			}

			// Binding uses the server name from the account details, not the one returned by
			// Authenticate, which was only checked for being non-empty.
			WS.BindToServer(accountInfo.BackupServerName);

			var account = new Account(login, password);
			// An account that already exists locally only has its plan details refreshed;
			// otherwise a new record is saved with the recovery folder setting.
			if (!account.Exists())
			{
				account = Global.AccountRepository.Save(login, 
				                                        password, 
				                                        ApplicationSettings.RecoveryFolder, 
				                                        accountInfo.BackupServerName, 
				                                        accountInfo.AccountSizeInMB,
				                                        accountInfo.PlanStartDate, 
				                                        accountInfo.PlanEndDate);
			}
			else
			{
				account.UpdateAccountInformation(
					accountInfo.AccountStatus, 
					accountInfo.AccountSizeInMB.KB(), 
					accountInfo.PlanStartDate, 
					accountInfo.PlanEndDate);
			}

			account.Status = accountInfo.AccountStatus;
			account.IsTrial = accountInfo.AccountType == UserAccountType.Trial;
			Global.Account = account;
            return account;
		}
	}
}

/*
 * Keeps an in-memory map from per-session SDK identity tokens to authenticated accounts and
 * converts account data into SDK contract types. SignIn authenticates through the auth service,
 * issues a fresh GUID token as the identity, stores the account and, if a server token was
 * supplied, pushes it to accounts with that login. Other calls resolve the account through
 * GetAccount, which raises a not-signed-in fault for a null or unknown identity.
 * UpdateServerAuthToken writes a new token into every stored account whose login matches and then
 * publishes a renewal event.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using Operations;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.DataContracts.Responses;
using VALSAFEN.SDK.Contracts.Faults;
using VALSAFEN.SharedEverywhere.Exstensions;

namespace VALSAFEN.Client.Core.SDK
{
    public class SdkAuthProvider
    {
        /// <summary>
        /// Each SignIn adds a new entry, so several identities can point to accounts sharing one
        /// login.
        /// </summary>
        private readonly ConcurrentDictionary<IdentityContract, Account> _signedInUsers = new ConcurrentDictionary<IdentityContract, Account>();
        private readonly IAuth _authService;
        private readonly object _syncObj = new object();

        public SdkAuthProvider(IAuth authService)
        {
            _authService = authService;
        }

        public SignInResponse SignIn(CredentialsContract credentials)
        {
            // Sign-ins are serialized so that authentication, registration and the optional token
            // update run as one step per call. GetAccount, SignOut and UpdateServerAuthToken do
            // not take this lock and rely on the concurrent dictionary alone.
            lock (_syncObj)
            {
                try
                {
                    var creds = CredentialsHelper.Create(credentials);
                    var user = _authService.Auth(creds, null, creds?.Executor?.AuthToken);

                    // A new GUID per call makes every sign-in a separate session, even for
                    // repeated credentials.
                    var identity = new IdentityContract {SdkToken = Guid.NewGuid().ToString()};
                    _signedInUsers.TryAdd(identity, user);

                    // This runs after TryAdd, so the newly stored account is among those whose
                    // Credentials.AuthToken gets replaced.
                    if(!credentials.ServerAuthToken.IsNullOrEmpty())
                        UpdateServerAuthToken(new UpdateServerAuthTokenRequest { AccountLogin = credentials.Login, NewServerAuthToken = credentials.ServerAuthToken });

                    return new SignInResponse { Identity = identity, ServerAuthToken = user.AuthToken };
                }
                catch (AuthException e)
                {
                    // Auth failures are split by account status: an inactive account gives an
                    // AccountNotActive fault, and any other status gives an invalid user name or
                    // password fault.
                    if(e.AccountStatus != global::VALSAFEN.Contracts.Pelnotia.UserAccount.UserAccountStatus.Active)
                        throw FaultTools.AccountNotActive(e);
                    
                    throw FaultTools.InvalidUserNameOrPassword(e);
                }
                catch (MfaAuthException e)
                {
                    throw FaultTools.MethodCallFailed(e);
                }
                catch (Exception e)
                {
                    throw FaultTools.MethodCallFailed(e);
                }
            }
        }

        public GetAccountInfoResponse GetAccountInfo(GetAccountInfoRequest accountInfoRequest)
        {
            var user = GetAccount(accountInfoRequest.Identity);
            // Only an AuthException during refresh becomes an expired-server-token fault. Other
            // exceptions propagate unchanged.
            if(accountInfoRequest.Refresh)
                try
                {
                    user.RefreshInformation(_authService, false);
                }
                catch (AuthException e)
                {
                    throw new FaultException<ServerAuthTokenExpiredContract>(new ServerAuthTokenExpiredContract(), e.Message);
                }

            var response = new GetAccountInfoResponse();
            // The converter casts the SecurityType and CacheLevel values to their contract enum
            // types and passes every other property value through as is.
            var accountInfo = user.CloneData<AccountInfoContract>(prop => false, (prop, value) =>
            {
                switch(prop.Name)
                {
                    case nameof(AccountInfoContract.SecurityType):
                        return (SecurityTypeContract)value;
                    case nameof(AccountInfoContract.CacheLevel):
                        return (CacheLevelContract)value;
                }
                return value;
            });
            // Login is assigned explicitly after cloning and overrides whatever the clone produced
            // for it.
            accountInfo.Login = user.Login;
            response.AccountInfo = accountInfo;

            return response;
        }

        public GetUserSettingsResponse GetUserSettings(GetUserSettingsRequest userSettingsRequest)
        {
            var user = GetAccount(userSettingsRequest.Identity);
            var response = new GetUserSettingsResponse();
            
            // Each nested settings contract is cloned separately from the same Settings object and
            // replaces the corresponding property of the first clone.
            response.UserSettings = user.Settings.CloneData<UserSettingsContract>(null, null);
            response.UserSettings.ExclusionFilesSettings = user.Settings.CloneData<ExclusionFilesSettingsContract>(null, null);
            response.UserSettings.OnlineBackupFilter = user.Settings.CloneData<OnlineBackupFilterContract>(null, null);
            response.UserSettings.ThrottlingSettings = user.Settings.CloneData<ThrottlingSettingsContract>(null, null);

            return response;
        }

        public Account GetAccount(IdentityContract identityContract)
        {
            // The null check comes first because a ConcurrentDictionary lookup with a null key
            // throws instead of returning false.
            if(identityContract == null || !_signedInUsers.TryGetValue(identityContract, out var user))
                throw FaultTools.NotSignedIn();

            return user;
        }

        public Account SignOut(IdentityContract identityContract)
        {
            // Only this identity's entry is removed. Other sessions for the same login stay signed
            // in.
            if (!_signedInUsers.TryRemove(identityContract, out var account))
                throw FaultTools.NotSignedIn();

            return account;
        }

        /// <summary>
        ///  Sets the new server AuthToken on every signed-in account with the given login
        ///  and publishes the renewal event.
        /// </summary>
        public void UpdateServerAuthToken(UpdateServerAuthTokenRequest request)
        {
            // Logins are compared ignoring case, so entries stored as "User" and "user" both
            // receive the token. The event is published even when no entry matches.
            foreach (var sdkUser in _signedInUsers.Where(item => string.Compare(item.Value.Login, request.AccountLogin, StringComparison.InvariantCultureIgnoreCase) == 0))
                sdkUser.Value.Credentials.AuthToken = request.NewServerAuthToken;
            CaliburnExt.PublishOnCurrentThread(new RenewServerAuthTokenEvent(request.AccountLogin, request.NewServerAuthToken));
        }
    }
}

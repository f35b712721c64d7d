/*
 * Extension methods that refresh an Account from the auth service and act on its MFA state. Every
 * refresh path ends in the three-argument RefreshInformation, which fetches
 * GetAccountInfoResultForUser and passes the result to Account.Refresh. MFA failures there either
 * end the application through Global.AppTerminator or are rethrown. The wrappers differ in which
 * exceptions they swallow and in whether they report the terminator's state.
 */
using System;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using Operations.Logger;
using System.Reflection;
using static System.Context;
using static System.String;

namespace VALSAFEN.Client.Core.AccountManagement.User
{
    public static class AccountExtensions
    {
        private static readonly ILog _log = I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A null account returns false. An acceptable MFA state still returns
        /// IsApplicationTerminated, which can already be true from an earlier termination.
        /// Otherwise the application is terminated only when requested, and the terminator's state
        /// is returned.
        /// </summary>
        public static bool CheckMfaStateAndTerminate(this Account account, bool terminateAppIfMfaNotOk = false)
        {
            if (account == null) return false;
            if (IsMfaStateOk(account)) return Global.AppTerminator.IsApplicationTerminated;

            if (terminateAppIfMfaNotOk)
            {
                var mfaAuthTerminateErrorMsg = "MFA authentication is not longer valid. \r\n Applicatoin will be terminated.";
                Global.AppTerminator.TerminateApp(mfaAuthTerminateErrorMsg);
            }
            return Global.AppTerminator.IsApplicationTerminated;
        }

        /// <summary>
        /// Any MfaAuthStateEnum value other than these three counts as not OK.
        /// </summary>
        public static bool IsMfaStateOk(this Account account) =>
            account.MfaState == MfaAuthStateEnum.Passed
            || account.MfaState == MfaAuthStateEnum.NotUsed
            || account.MfaState == MfaAuthStateEnum.Trusted;

        /// <summary>
        /// Always requests termination on MFA errors. Any other exception is logged and swallowed,
        /// so the result tells only whether the application has been terminated.
        /// </summary>
        public static bool RefreshInformationAndCheckMfa(this Account account)
        {
            try
            {
                RefreshInformation(account, null, true);
            }
            catch (Exception e)
            {
                _log.Error(e, "Error occured during account information refresh.");
            }

            return Global.AppTerminator.IsApplicationTerminated;
        }

        /// <summary>
        /// UnableToRefreshAccountInfoException goes to the caller. Every other exception is logged
        /// and dropped, including an MfaAuthException rethrown when the flag is false.
        /// </summary>
        public static void RefreshInformation(this Account account, bool terminateAppIfMfaAuthException = false)
        {
            try
            {
                RefreshInformation(account, null, terminateAppIfMfaAuthException);
            }
            catch (UnableToRefreshAccountInfoException)
            {
                throw;
            }
            catch (Exception e)
            {
                _log.Error(e, "Error occurred during account information refresh.");
            }
        }

        public static void RefreshInformation(this Account account, IAuth authService, bool terminateApplicationIfMfaAuthException)
        {
            if (account == null) return;

            if (authService == null)
            {
                // A new service is created per call when none is supplied.
                authService = Global.AuthServiceFactory.Create();
            }

            try
            {
                var accountInfoResult = authService.GetAccountInfoResultForUser(account.Credentials);
                account.Refresh(accountInfoResult);
            }
            catch (MfaAuthException ex)
            {
                // With the flag set, the exception is consumed after termination is requested;
                // without it, the caller receives the original exception.
                if (terminateApplicationIfMfaAuthException)
                {
                    var mfaAuthTerminateErrorMsg = $"MFA authentication problem. {ex.Message}.\r\n Application will be terminated.";
                    Global.AppTerminator.TerminateApp(mfaAuthTerminateErrorMsg);
                }
                else
                {
                    throw;
                }
            }
        }
    }
}

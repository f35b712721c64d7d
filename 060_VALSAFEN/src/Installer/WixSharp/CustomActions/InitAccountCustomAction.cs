/*
 * Logs in to an online backup account near the end of installation. It loads ClientApi.dll from
 * the install folder through reflection and calls that library's Login method. The deferred action
 * receives three CustomActionData values in order: install folder, user name and password; the
 * last two are passed through TryDecryptOrGetValue. RunInternal builds the proxy only when both
 * credentials are non-empty. The proxy hooks assembly resolution to the same folder, creates the
 * API object and casts Login's result to ResultCode. Any code other than Success is logged and
 * thrown; the static entry point turns that into ActionResult.Failure, which the sequence entry
 * ignores.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;
using IO = System.IO;
using Assembly = System.Reflection.Assembly;
using VALSAFEN.Installer.WixSharp.Tools;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class InitAccountCustomAction : VALSAFENCustomAction
    {
        /// <summary>
        /// Numeric codes that the reflected API returns; only Success is tested here. A number with
        /// no member still casts, and the log then shows the bare number, e.g. 4242 prints as
        /// "ResultCode: 4242".
        /// </summary>
        public enum ResultCode
        {
            Success = 0,
            UserNotAuthenticated = 1,
            UserCancelled = 2,
            UnexpectedError = 3,
            InvalidInputParameters = 4,
            UnknownServerResponse = 5,
            VALSAFENUploadagentNotFound = 1005,
            ErrorCodeNotFound = 1007,
            BackupSetFileIsBusy = 1008,
            FolderNotExist = 1009,
            FileNotExist = 1010,
            FileAccessDenied = 1011,
            FolderAccessDenied = 1012,
            NoBackupsWerePerformed = 1013,
            ConfigurationError = 1014,
            UnableCreateSchedule = 1015,
            ScheduleNotExist = 1016,
            ScheduleNotSupported = 1017,
            RefreshRecoveryDataNeverSuccessfulFinished = 1018,
            AccountDisabled = 1019,
            AccountExpired = 1020,
            WrongLoginOrPassword = 1021,
            NoInternetConnection = 1022,
            LoginPatch = 1023,
            LoginPatchMust = 1024,
            LoginServerError = 1025,
            AccountInactive = 1026,
            AccountLocked = 1027,
            AccountSuspended = 1028,
            CreateAccount_Failure = 1100,
            CreateAccount_InvalidInputParameters = 1101,
            CreateAccount_InvalidSoapCredentials = 1102,
            CreateAccount_LicenseKeyIsEmpty = 1103,
            CreateAccount_NoTrialBackupPlanFound = 1104,
            CreateAccount_UnableToCheckIsTrialBackupPlan = 1105,
            CreateAccount_UnableToGetBackupPlanByPaymentPlanID = 1106,
            CreateAccount_GetBackupPlanByPaymentPlanIDFailed = 1107,
            CreateAccount_UnableToGetClientByClientID = 1108,
            CreateAccount_GetClientByClientIDFailed = 1109,
            CreateAccount_GetBackupPlansFailed = 1110,
            CreateAccount_UnableToGetBackupPlans = 1111,
            CreateAccount_UnableToCheckIsInfiniScaleUserNameFound = 1112,
            CreateAccount_UserNameAlreadyTaken = 1113,
            CreateAccount_BackupServerIDNotFound = 1114,
            CreateAccount_UnableToGetBackupServerID = 1115,
            CreateAccount_UnableToCreateAccount = 1116,
            CreateAccount_CreateAccountFailed = 1117,
            CreateAccount_UnableToGetEntityID = 1118,
            CreateAccount_SendMailFailed = 1119,
            CreateAccount_UnableToGetProviderTypeID = 1120,
            CreateAccount_UnableToGetCurrentBillerEntityID = 1121,
            CreateAccount_AddUserBackupPlanFailed = 1122,
            CreateAccount_UnableToAddUserBackupPlan = 1123,
            CreateAccount_UnableToAddUserAccount = 1124,
            CreateAccount_AddUserCustomerTypeFailed = 1125,
            CreateAccount_UnableToAddUserCustomerType = 1126,
            CreateAccount_AddUserProviderFailed = 1127,
            CreateAccount_UnableToAddUserProvider = 1128,
            CreateAccount_AddUserBillerFailed = 1129,
            CreateAccount_UnableToAddUserBiller = 1130,
            CreateAccount_UserDetailsAdded = 1131,
            CreateAccount_UnableAssignNewUserValues = 1132,
            CreateAccount_UnabletoAddUserBackupPlanDetails = 1133,
            CreateAccount_UMSInfiniScaleUserNotFound = 1134,
            CreateAccount_UMSBackupUserNotFound = 1135,
            CreateAccount_UMSInvalidPassword = 1136,
            CreateAccount_UnableToGetOriginalPaymentPlanID = 1137,
            CreateAccount_UnabletoGetUpgradeBackupPlanByPaymentPlanID = 1138,
            CreateAccount_UMSAlreadyCanceled = 1139,
            CreateAccount_UnabletoGetUserAccountProcessStatus = 1140,
            CreateAccount_UnableToGetMerchantAccountIDByCurrencyCode = 1141,
            CreateAccount_UnableToGetCurrentUserBackupPlanByUserName = 1142,
            CreateAccount_UnableToGetProRatedUpgradeCharge = 1143,
            CreateAccount_UMSUpgradeResponseSuccess = 1144,
            CreateAccount_UMSUpgradeResponseUserNameNotFound = 1145,
            CreateAccount_UMSUpgradeResponseUserProcessStatusPending = 1146,
            CreateAccount_UMSUpgradeResponseServerNotFound = 1147,
            CreateAccount_UMSUpgradeResponseServerIsNotActive = 1148,
            CreateAccount_UMSUpgradeResponseServerIsActiveButInsufficientSpace = 1149,
            CreateAccount_UMSUpgradeResponseServerIsActiveButAlreadyFull = 1150,
            CreateAccount_UMSUpgradeResponseUndefinedError = 1151,
            CreateAccount_UnableToGetbackupServerByUserName = 1152,
            CreateAccount_UnableToAddEventLog = 1153,
            CreateAccount_UnableToGetAdministratorEmail = 1154,
            CreateAccount_UnableToSendUpgradeEventLogMail = 1155,
            CreateAccount_UMSUserBackupPlanInsertFailed = 1156,
            CreateAccount_UMSUserBackupPlanUpdateFailed = 1157,
            CreateAccount_UMSUserCustomerTypeUpdateFailed = 1158,
            CreateAccount_UMSUserUpgradeFailure = 1159,
            CreateAccount_UMSUserProfileNotModified = 1160,
            CreateAccount_UMSTransferPending = 1161,
            CreateAccount_UMSUserAccountCancelled = 1162,
            CreateAccount_UMSUserAccountNotCancelled = 1163,
            CreateAccount_UnableToGetOriginalBackupPlanByPaymentPlanID = 1164,
            CreateAccount_UnableToGetAccountLimitForCustomerTypeCode = 1165,
            CreateAccount_AccountLimitReachedForLicenseKey = 1166,
            CreateAccount_UnableToAddUserProductTypeCode = 1167,
            CreateAccount_UnableToValidateLicenseKeyIntegration = 1168,
            CreateAccount_UnableToGetUserFirstNameAndEmailID = 1169,
            CreateAccount_UnabletoGetCustomerTypeCode = 1170,
            LBAPI_FileOrFolderAccessDenied = 2000,
            LBAPI_FileOrFolderNotExistInBackup = 2001,
            LBAPI_FileOrFolderNotExistOnDrive = 2002,
            LBAPI_InvalidBackupType = 2003,
            LBAPI_InvalidCompressionLevel = 2004,
            LBAPI_InvalidCustomFilterCriteria = 2005,
            LBAPI_InvalidExcludeHiddenFilesAndFolders = 2006,
            LBAPI_InvalidExcludeSystemFilesAndFolders = 2007,
            LBAPI_InvalidFileOrFolderName = 2008,
            LBAPI_InvalidItemsToRecovery = 2009,
            LBAPI_InvalidItemListChanged = 2010,
            LBAPI_InvalidOverwriteMode = 2011,
            LBAPI_InvalidPassword = 2012,
            LBAPI_InvalidRecoveryPath = 2013,
            LBAPI_InvalidSetCurrentTime = 2014,
            LBAPI_InvalidSetFileSystemPrivileges = 2015,
            LBAPI_InvalidSplittingSize = 2016,
            LBAPI_InvalidThreadPriority = 2017,
            LBAPI_NotImplemented = 2018,
            LBAPI_UnknownError = 2019,
            LBAPI_InvalidParameter = 2020,
            LBAPI_CannotOpenBackupSet = 2021,
            LBAPI_CannotCloseBackupSet = 2022,
            LBAPI_FileIsDirectory = 2023,
            LBAPI_CannotReadBackupSet = 2024,
            LBAPI_FileIsNotBackupSet = 2025,
            LBAPI_CannotCreateCOMObject = 2026,
            LBAPI_BackupSetOrPartNotFound = 2027,
            LBAPI_BackupSetIsNotOpened = 2028,
            LBAPI_CannotObtainExclusionFilter = 2029,
            LBAPI_NotEnoughMemory = 2030,
            LBAPI_CannotBuildFileSet = 2031,
            LBAPI_CannotEditIncrementalBackup = 2032,
            LBAPI_CannotEnablePasswordProtection = 2033,
            LBAPI_CannotChangePasswordProtectionMode = 2034,
            LBAPI_CannotSetCompressionLevel = 2035,
            LBAPI_ProtectionPasswordIsEmpty = 2036,
            LBAPI_TrailingDigitsAreNotAllowed = 2037,
            LBAPI_CannotCreateBackupSet = 2038,
            LBAPI_BackupWasNotOpenedForEditing = 2039,
            LBAPI_MaximumNumberOfBackupSetIsReached = 2040,
            LBAPI_OperationIsAbortedByUser = 2041,
            LBAPI_CannotCommitBackupSet = 2042,
            LBAPI_FileSetIsEmpty = 2043,
            LBAPI_BackupFilesAndFoldersProcessingError = 2044,
            LBAPI_BackupSetIsNotCommitted = 2045,
            LBAPI_BackupSetIsNotPasswordProtected = 2046,
            LBAPI_CannotSetExclusionFilter = 2047,
            LBAPI_IncorrectPassword = 2048,
            LBAPI_RecoveryNotRunned = 2049,
            LBAPI_BackupNotRunned = 2050,
            LBAPI_DirectoryIsFile = 2051,
            LBAPI_BackupIsAlreadyRunning = 2052,
            LBAPI_RecoveryIsAlreadyRunning = 2053,
            NothingToProtect = 3000,
            NothingToUnProtect = 3001,
            FileOrFolderDoesNotExistOrAccessDenied = 3002,
            NoSystemsFound = 3003,
            NoFilesFound = 3004,
            SystemDoesNotExist = 3005,
            NothingToStop = 3006,
            AlreadyAuthenticated = 3007,
            MethodNotImplemented = 3008,
            UploadAgentIsNotRunning = 3009
        }

        /// <summary>
        /// Install folder, taken from CustomActionData position 0. ClientApi.dll and its
        /// dependencies are loaded from here.
        /// </summary>
        private string _installDir;
        /// <summary>
        /// Late-bound wrapper around the API class in ClientApi.dll, so this assembly needs no
        /// compile-time reference to it.
        /// </summary>
        private class OnlineBackupApiProxy
        {
            private readonly string _installDir;

            /// <summary>
            /// Static, so it is shared by all proxy instances, and each new proxy replaces the
            /// object that the previous one created.
            /// </summary>
            private static object _onlineBackupApi;

            public OnlineBackupApiProxy(string installDir)
            {
                _installDir = installDir;
                // Subscribed before the load, so dependencies that ClientApi.dll pulls in while
                // its type is created are found in the install folder. The handler stays
                // subscribed for the rest of the AppDomain's life, and every new proxy adds it
                // again.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                var assemblyFileInfo = IO.Path.Combine(installDir, "ClientApi.dll");
                // LoadFile loads by exact path. If the type name is absent, GetType returns null
                // and CreateInstance throws ArgumentNullException, which leaves the constructor
                // and fails the action.
                _onlineBackupApi = Activator.CreateInstance(Assembly.LoadFile(assemblyFileInfo).GetType("DorbeVex.Api.Online.Backup.OnlineBackupApi"));
            }

            private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
            {
                var commaIndex = args.Name.IndexOf(",");
                var assemblyName = commaIndex < 0 ? args.Name : args.Name.Substring(0, commaIndex);
                var fileInfo = IO.Path.Combine(_installDir, assemblyName + ".dll");
                if (IO.File.Exists(fileInfo))
                    return Assembly.LoadFile(fileInfo);
                // Returning null tells the runtime that this handler could not resolve the name,
                // so the normal load failure follows.
                return null;
            }

            /// <summary>
            /// User and password are passed in that order straight to the API's Login.
            /// </summary>
            public ResultCode Login(string valsafenUser, string valsafenPass)
            {
                return InvokeMethod("Login", valsafenUser, valsafenPass);
            }

            /// <summary>
            /// Looks up a public method by name only. An overloaded name throws
            /// AmbiguousMatchException; a missing name makes GetMethod return null, so the Invoke
            /// call throws NullReferenceException. The returned object is unboxed to ResultCode, so
            /// the API must return an int-based value.
            /// </summary>
            private ResultCode InvokeMethod(string methidName, params object[] args)
            {
                return (ResultCode)_onlineBackupApi.GetType().GetMethod(methidName).Invoke(_onlineBackupApi, args.ToArray());
            }
        }

        /// <summary>
        /// Assigned in RunInternal only when both credentials are present; it stays null otherwise.
        /// </summary>
        private OnlineBackupApiProxy _onlineBackupApi;

        private string _valsafenUser;
        private string _valsafenPass;

        public InitAccountCustomAction(Session session)
            : base(session)
        { }

        /// <summary>
        /// Turns off the base class's logging of the raw and split CustomActionData, which here
        /// carries the password; only the property count is still logged.
        /// </summary>
        protected override bool LogsPropertyValues => false;

        protected override void RunInternal()
        {
            // If the user or password is missing, the login is skipped without any message and the
            // action still succeeds.
            if (!string.IsNullOrEmpty(_valsafenUser) && !string.IsNullOrEmpty(_valsafenPass))
            {
                _onlineBackupApi = new OnlineBackupApiProxy(_installDir);
                CallInitAccount();
            }
        }

        /// <summary>
        /// Logs every result, including Success. For any other code it throws with the same text,
        /// so the failure travels through ExecuteMethod and Run to the static entry point.
        /// </summary>
        private void ThrowIfNotSuccess(string operation, ResultCode resultCode)
        {
            var message = $"Operation {operation} finished with ResultCode: {resultCode}";
            Session.Log(message);
            if (resultCode != ResultCode.Success)
                throw new Exception(message);
        }

        /// <summary>
        /// Expects at least three values in the order install folder, user, password. Fewer values
        /// make the indexer throw IndexOutOfRangeException inside LoadProperties, which fails the
        /// action.
        /// </summary>
        protected override void ApplyProperties(params string[] properties)
        {
            _installDir = properties[0];
            _valsafenUser = properties[1].TryDecryptOrGetValue();
            _valsafenPass = properties[2].TryDecryptOrGetValue();
        }

        private void CallInitAccount()
        {
            // ExecuteMethod logs start, done or error under the name CallInitAccount and then
            // rethrows. A failed login is therefore logged here, again by Run, and once more by
            // InitAccount.
            this.ExecuteMethod(() =>
            {
                Session.Log("Trying to login as " + _valsafenUser + "...");
                var result = _onlineBackupApi.Login(_valsafenUser, _valsafenPass);
                ThrowIfNotSuccess("Login", result);
            });
        }


        [CustomAction]
        public static ActionResult InitAccount(Session session)
        {
            try
            {
                LogMethodStart(session);
                var action = new InitAccountCustomAction(session);
                action.Run();
                LogMethodDone(session);
                return ActionResult.Success;
            }
            catch (System.Exception ex)
            {
                LogMethodError(session, ex);
                return ActionResult.Failure;
            }
        }

        public static ManagedAction Create()
        {
            // Runs deferred and impersonated, so Login runs as the installing user.
            // NotRemoveAndSOSPASS limits it to installs where SOSPASS is set, and Return.ignore
            // keeps a failed login from stopping setup.
            return new ManagedAction(
                InitAccount,
                Return.ignore,
                When.Before,
                Step.InstallFinalize,
                VALSAFENInstallConditions.NotRemoveAndSOSPASS,
                Sequence.InstallExecuteSequence)
                       {
                           SequenceNumber = 6557,
                           Execute = Execute.deferred,
                           Impersonate = true,
                           Id = "InitAccount"
                       };
        }
    }
}

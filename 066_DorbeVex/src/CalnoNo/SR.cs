using CalnoNo.Properties;

namespace CalnoNo
{
	/// <summary>
	/// The string table of the CalnoNo client under its old key names: each key reads its text
	/// from Properties.Resources (CalnoNo.Properties.Resources.resx).
	/// </summary>
	internal static class SR
	{
		public static string ACCOUNT_ERROR_SAVING_PASSWORD { get { return Resources.MB_Error_Saving_Password; } }
		public static string GLOB_NO_INTERNET { get { return Resources.MB_No_Internet; } }
		public static string SOSCL_CANNOT_CREATE_ACCOUNT { get { return Resources.MB_CannotCreateAccount; } }
		public static string SOSCL_CHANGE_PASS { get { return Resources.VALSAFENCl_ChangePass; } }
		public static string SOSCL_CHANGE_PASS_WRONG_PASS { get { return Resources.VALSAFENCl_ChangePass_WrongPass; } }
		public static string SOSCL_CREATE_TRIAL_ACCOUNT_ACCOUNT_EXISTS { get { return Resources.VALSAFENCl_CreateTrialAccount_AccountExists; } }
		public static string SOSCL_CREATE_TRIAL_ACCOUNT_FAIL_CREATING { get { return Resources.VALSAFENCl_CreateTrialAccount_FailCreating; } }
		public static string SOSCL_CREATE_TRIAL_ACCOUNT_GENERAL_ERROR { get { return Resources.VALSAFENCl_CreateTrialAccount_GeneralError; } }
		public static string SOSCL_CREATE_TRIAL_ACCOUNT_SEND_MAIL_FAILED { get { return Resources.VALSAFENCl_CreateTrialAccount_SendMailFailed; } }
		public static string SOSCL_CREATE_TRIAL_ACCOUNT_SERVER_NOT_FOUND { get { return Resources.VALSAFENCl_CreateTrialAccount_ServetNotFound; } }
		public static string SOSCL_CREATE_TRIAL_ACCOUNT_SERVER_UNDEFINED_ERROR { get { return Resources.VALSAFENCl_CreateTrialAccount_UndefinedError; } }
		public static string SOSCL_CREATE_TRIAL_ACCOUNT_UNABLE_CREATE { get { return Resources.VALSAFENCl_CreateTrialAccount_UnableCreate; } }
		public static string SOSCL_GETTING_IP { get { return Resources.VALSAFENCl_GetIP; } }
		public static string SOSCL_GET_ACCOUNT_DETAILS { get { return Resources.VALSAFENCl_GetAccountDetails; } }
		public static string SOSCL_GET_DELETED_DATA { get { return Resources.VALSAFENCl_GetDeleteData; } }
		public static string SOSCL_GET_RECOVER_DATA_LOADING_DATA { get { return Resources.VALSAFENCl_GetRecoverData_LoadingData; } }
		public static string SOSCL_NEW_PROXY_CREATE { get { return Resources.VALSAFENCl_NewProxyCreate; } }
		public static string SOSCL_PROCESS_DATA { get { return Resources.VALSAFENCl_ProcessData; } }
		public static string SOSCL_SEND_TEST_EMAIL { get { return Resources.VALSAFENCl_SendTestEmail; } }
		public static string SOSCL_SEND_TEST_EMAIL_BODY { get { return Resources.VALSAFENCl_SendTestEmailBody; } }
		public static string SOSCL_UPDATE_ACCOUNT { get { return Resources.VALSAFENCl_UpdateAccount; } }
		public static string SOSCL_USER_AUTHENTICATION { get { return Resources.VALSAFENCl_UserAuthentication; } }
		public static string SOSCL_WAIT_RESPONSE_FROM_SERVER { get { return Resources.VALSAFENCl_WaitResponseFromServer; } }
		public static string SS_LOGIN_PASSWORD_INCORRECT { get { return Resources.MB_Login_PasswordIncorrect; } }
		public static string SS_LOGIN_SERVER_ERROR { get { return Resources.SS_CTA_ServerError; } }
		public static string SS_MAIN_DB_MISSING { get { return Resources.MB_DBMissing; } }
		public static string TT_PROTECT_HOURLY { get { return Resources.TaskTime_ProtectHourly; } }
		public static string TT_PROTECT_MONTHLY { get { return Resources.TaskTime_ProtectMonthly; } }

		public static class RecoverProgress
		{
			public static string DecryptOperation { get { return Resources.RecoverProgress_DecryptOperation; } }
			public static string DecryptProgress { get { return Resources.RecoverProgress_DecryptProgress; } }
			public static string DownloadOperation { get { return Resources.RecoverProgress_DownloadOperation; } }
			public static string DownloadProgress { get { return Resources.RecoverProgress_DownloadProgress; } }
			public static string DownloadProgressWithoutTotal { get { return Resources.RecoverProgress_DownloadProgressWithoutTotal; } }
			public static string ErrorFiles { get { return Resources.RecoverProgress_ErrorFiles; } }
			public static string FinishTitle { get { return Resources.RecoverProgress_FinishTitle; } }
			public static string MergingOperation { get { return Resources.RecoverProgress_MergingOperation; } }
			public static string MergingProgress { get { return Resources.RecoverProgress_MergingProgress; } }
			public static string No { get { return Resources.RecoverProgress_No; } }
			public static string Pause { get { return Resources.RecoverProgress_Pause; } }
			public static string ProcessedTitle { get { return Resources.RecoverProgress_ProcessedTitle; } }
			public static string Question_Abort { get { return Resources.MB_RecoverProgress_Question_Abort; } }
			public static string RecoveredFiles { get { return Resources.RecoverProgress_RecoveredFiles; } }
			public static string ReplaceOperation { get { return Resources.RecoverProgress_ReplaceOperation; } }
			public static string ReplaceProgress { get { return Resources.RecoverProgress_ReplaceProgress; } }
			public static string ReportAborted { get { return Resources.RecoverProgress_ReportAborted; } }
			public static string Resume { get { return Resources.RecoverProgress_Resume; } }
			public static string TotalFiles { get { return Resources.RecoverProgress_TotalFiles; } }
			public static string UncompressOperation { get { return Resources.RecoverProgress_UncompressOperation; } }
			public static string UncompressProgress { get { return Resources.RecoverProgress_UncompressProgress; } }
			public static string UncompressProgressWithoutTotal { get { return Resources.RecoverProgress_UncompressProgressWithoutTotal; } }
			public static string VersionFormat { get { return Resources.RecoverProgress_VersionFormat; } }
			public static string WorkWSOperation { get { return Resources.RecoverProgress_WorkWSOperation; } }
			public static string WorkWSProgress { get { return Resources.RecoverProgress_WorkWSProgress; } }
			public static string Yes { get { return Resources.RecoverProgress_Yes; } }
		}
	}
}

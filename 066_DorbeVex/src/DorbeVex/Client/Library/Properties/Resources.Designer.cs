// Strongly typed access to DorbeVex.Client.Library.Properties.Resources (Resources.resx beside this file):
// the named strings 066's UI, MVP and wizard files read. Written from its callers; it is not in the first commit.
namespace DorbeVex.Client.Library.Properties {

    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorbeVex.Client.Library.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to :\.
        /// </summary>
        internal static string ColonDoubleSeparator {
            get { return ResourceManager.GetString("ColonDoubleSeparator", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to  .
        /// </summary>
        internal static string Delimitor {
            get { return ResourceManager.GetString("Delimitor", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cleaning up files....
        /// </summary>
        internal static string GRD_CleanUp_Files {
            get { return ResourceManager.GetString("GRD_CleanUp_Files", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cleaning up folders: {0}.
        /// </summary>
        internal static string GRD_CleanUp_Folders {
            get { return ResourceManager.GetString("GRD_CleanUp_Folders", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Getting deleted files: {0}.
        /// </summary>
        internal static string GRD_Getting_Deleted_Files {
            get { return ResourceManager.GetString("GRD_Getting_Deleted_Files", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The backup information could not be refreshed from the server..
        /// </summary>
        internal static string MB_ErrorRefreshFromServer {
            get { return ResourceManager.GetString("MB_ErrorRefreshFromServer", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No file is selected..
        /// </summary>
        internal static string MB_OnlineRecovery_FileNotSelect {
            get { return ResourceManager.GetString("MB_OnlineRecovery_FileNotSelect", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please select at least one file..
        /// </summary>
        internal static string MB_OnlineRecovery_PleaseSelectFile {
            get { return ResourceManager.GetString("MB_OnlineRecovery_PleaseSelectFile", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please select a location to restore to..
        /// </summary>
        internal static string MB_OnlineRecovery_PleaseSelectLocation {
            get { return ResourceManager.GetString("MB_OnlineRecovery_PleaseSelectLocation", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} files found..
        /// </summary>
        internal static string MB_OnlineRecovery_SearchResult {
            get { return ResourceManager.GetString("MB_OnlineRecovery_SearchResult", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No files match the search..
        /// </summary>
        internal static string MB_OnlineRecovery_SearchResultNoResults {
            get { return ResourceManager.GetString("MB_OnlineRecovery_SearchResultNoResults", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No folder is selected..
        /// </summary>
        internal static string MB_RecoverTo_NoFolderSelected {
            get { return ResourceManager.GetString("MB_RecoverTo_NoFolderSelected", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to create the schedule..
        /// </summary>
        internal static string MB_UnableCreateSchedule {
            get { return ResourceManager.GetString("MB_UnableCreateSchedule", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Microsoft Sans Serif.
        /// </summary>
        internal static string MSStandartFont {
            get { return ResourceManager.GetString("MSStandartFont", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The backup settings are invalid..
        /// </summary>
        internal static string MsSqlSchedulerStep_InvalidBackupSettingsMessage {
            get { return ResourceManager.GetString("MsSqlSchedulerStep_InvalidBackupSettingsMessage", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The credentials are invalid or have insufficient rights..
        /// </summary>
        internal static string MsSqlSchedulerStep_InvalidCredentialOrInsufficientRightMessage {
            get { return ResourceManager.GetString("MsSqlSchedulerStep_InvalidCredentialOrInsufficientRightMessage", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The SQL Server service cannot write to the network share..
        /// </summary>
        internal static string MsSqlSchedulerStep_ServerNoWritePermissionToShare {
            get { return ResourceManager.GetString("MsSqlSchedulerStep_ServerNoWritePermissionToShare", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Still retrieving data from the server..
        /// </summary>
        internal static string OnlineRecoveryStep1_AllowNext_Still_retrieving_data_from_the_server_ {
            get { return ResourceManager.GetString("OnlineRecoveryStep1_AllowNext_Still_retrieving_data_from_the_server_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose the backup date and the files to look for..
        /// </summary>
        internal static string OnlineRecoveryStep1_Details {
            get { return ResourceManager.GetString("OnlineRecoveryStep1_Details", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Find files.
        /// </summary>
        internal static string OnlineRecoveryStep1_Title {
            get { return ResourceManager.GetString("OnlineRecoveryStep1_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check the files and folders to restore..
        /// </summary>
        internal static string OnlineRecoveryStep2_Details {
            get { return ResourceManager.GetString("OnlineRecoveryStep2_Details", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select files.
        /// </summary>
        internal static string OnlineRecoveryStep2_Title {
            get { return ResourceManager.GetString("OnlineRecoveryStep2_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose where to restore the files..
        /// </summary>
        internal static string OnlineRecoveryStep3_Detaits {
            get { return ResourceManager.GetString("OnlineRecoveryStep3_Detaits", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Restore.
        /// </summary>
        internal static string OnlineRecoveryStep3_Title {
            get { return ResourceManager.GetString("OnlineRecoveryStep3_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The backup information on this computer does not match the server. Refresh it from the server?.
        /// </summary>
        internal static string RecoveryInfoInconsistantData {
            get { return ResourceManager.GetString("RecoveryInfoInconsistantData", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select the folder to restore to.
        /// </summary>
        internal static string SS_RecoverTo_SelectFolder {
            get { return ResourceManager.GetString("SS_RecoverTo_SelectFolder", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to backed up until {0}.
        /// </summary>
        internal static string SearchFiles_Date {
            get { return ResourceManager.GetString("SearchFiles_Date", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to backed up at any time.
        /// </summary>
        internal static string SearchFiles_DateAny {
            get { return ResourceManager.GetString("SearchFiles_DateAny", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to backed up today.
        /// </summary>
        internal static string SearchFiles_DateToday {
            get { return ResourceManager.GetString("SearchFiles_DateToday", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {\rtf1\ansi Search for files $1, $2, $3.}.
        /// </summary>
        internal static string SearchFiles_Description {
            get { return ResourceManager.GetString("SearchFiles_Description", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to named {0}.
        /// </summary>
        internal static string SearchFiles_NameFile {
            get { return ResourceManager.GetString("SearchFiles_NameFile", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to with any name.
        /// </summary>
        internal static string SearchFiles_NameFileAny {
            get { return ResourceManager.GetString("SearchFiles_NameFileAny", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to of any size.
        /// </summary>
        internal static string SearchFiles_SizeAny {
            get { return ResourceManager.GetString("SearchFiles_SizeAny", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to of {0} KB.
        /// </summary>
        internal static string SearchFiles_SizeEqual {
            get { return ResourceManager.GetString("SearchFiles_SizeEqual", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to smaller than {0} KB.
        /// </summary>
        internal static string SearchFiles_SizeLess {
            get { return ResourceManager.GetString("SearchFiles_SizeLess", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to larger than {0} KB.
        /// </summary>
        internal static string SearchFiles_SizeMore {
            get { return ResourceManager.GetString("SearchFiles_SizeMore", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Internal error occurred. Please try again later..
        /// </summary>
        internal static string ServerBackupStep_GetPresenter_Internal_error_occured__Please_try_again_later_ {
            get { return ResourceManager.GetString("ServerBackupStep_GetPresenter_Internal_error_occured__Please_try_again_later_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No Internet connection. Please try again later..
        /// </summary>
        internal static string ServerBackupStep_GetPresenter_No_Internet_connection__Please_try_again_later_ {
            get { return ResourceManager.GetString("ServerBackupStep_GetPresenter_No_Internet_connection__Please_try_again_later_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Processing data: {0}.
        /// </summary>
        internal static string VALSAFENCl_ProcessData {
            get { return ResourceManager.GetString("VALSAFENCl_ProcessData", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to GB.
        /// </summary>
        internal static string size_Gb {
            get { return ResourceManager.GetString("size_Gb", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to MB.
        /// </summary>
        internal static string size_Mb {
            get { return ResourceManager.GetString("size_Mb", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Loading....
        /// </summary>
        internal static string NetShareBrowserDialog_AddLoadingTreeNode_Loading___ {
            get { return ResourceManager.GetString("NetShareBrowserDialog_AddLoadingTreeNode_Loading___", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account type changing caused an error..
        /// </summary>
        internal static string GenericHomePageView_PromptForAccountType_Account_type_changing_caused_an_error_ {
            get { return ResourceManager.GetString("GenericHomePageView_PromptForAccountType_Account_type_changing_caused_an_error_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please enter a passphrase..
        /// </summary>
        internal static string OptionsChangeAccountType_btnApplyChanges_Click_Please_enter_passphrase_Msg {
            get { return ResourceManager.GetString("OptionsChangeAccountType_btnApplyChanges_Click_Please_enter_passphrase_Msg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The passphrase and its confirmation do not match..
        /// </summary>
        internal static string OptionsChangeAccountType_btnApplyChanges_Click_Confirm_passphrase_mismatch_Msg {
            get { return ResourceManager.GetString("OptionsChangeAccountType_btnApplyChanges_Click_Confirm_passphrase_mismatch_Msg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Login/email must have length from 5 to 50 and may contain alphabets, integers or _ . @ -.
        /// </summary>
        internal static string SignInStepPresenter_SignInLoginValidationHint_Login_email_must_have_length_from_5_to_50_and_may_contain_alphabets__integers_or_ {
            get { return ResourceManager.GetString("SignInStepPresenter_SignInLoginValidationHint_Login_email_must_have_length_from_5_to_50_and_may_contain_alphabets__integers_or_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please enter your password..
        /// </summary>
        internal static string SignInStepPresenter_SingInPasswordValidationHint_ {
            get { return ResourceManager.GetString("SignInStepPresenter_SingInPasswordValidationHint_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Port cannot be negative.
        /// </summary>
        internal static string InternetSettingsPresenter_CreateValidationRules_Port_cannot_be_negative {
            get { return ResourceManager.GetString("InternetSettingsPresenter_CreateValidationRules_Port_cannot_be_negative", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Maximum valid port number is 65535.
        /// </summary>
        internal static string InternetSettingsPresenter_CreateValidationRules_Maximum_valid_port_number_is_65535 {
            get { return ResourceManager.GetString("InternetSettingsPresenter_CreateValidationRules_Maximum_valid_port_number_is_65535", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to User name should be specified.
        /// </summary>
        internal static string InternetSettingsPresenter_CreateValidationRules_User_name_should_be_specified {
            get { return ResourceManager.GetString("InternetSettingsPresenter_CreateValidationRules_User_name_should_be_specified", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Proxy Address should be a valid IP address..
        /// </summary>
        internal static string InternetSettingsPresenter_CreateValidationRules_Proxy_Address_should_be_a_valid_IP_address_ {
            get { return ResourceManager.GetString("InternetSettingsPresenter_CreateValidationRules_Proxy_Address_should_be_a_valid_IP_address_", resourceCulture); }
        }

        internal static string AnotherApplicationInstanceRunning {
            get { return ResourceManager.GetString("AnotherApplicationInstanceRunning", resourceCulture); }
        }

        internal static string ProtectFullVersionUntilTemplate {
            get { return ResourceManager.GetString("ProtectFullVersionUntilTemplate", resourceCulture); }
        }
    }
}

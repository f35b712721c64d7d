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
        ///   Looks up a localized string similar to Calculating....
        /// </summary>
        internal static string Calculating {
            get { return ResourceManager.GetString("Calculating", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Total progress.
        /// </summary>
        internal static string FrmRecovery_Default_TotalProgress_Text {
            get { return ResourceManager.GetString("FrmRecovery_Default_TotalProgress_Text", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Files: {0} of {1}.
        /// </summary>
        internal static string FrmRecovery_FileCounter_Text {
            get { return ResourceManager.GetString("FrmRecovery_FileCounter_Text", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Errors: .
        /// </summary>
        internal static string FrmRecovery_PushToNotifications_Errors_ {
            get { return ResourceManager.GetString("FrmRecovery_PushToNotifications_Errors_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recovery completed successfully..
        /// </summary>
        internal static string FrmRecovery_RecoveryCompleted_Recovery_completed_successfully_ {
            get { return ResourceManager.GetString("FrmRecovery_RecoveryCompleted_Recovery_completed_successfully_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recovery completed with errors..
        /// </summary>
        internal static string FrmRecovery_RecoveryCompleted_Recovery_completed_with_errors_ {
            get { return ResourceManager.GetString("FrmRecovery_RecoveryCompleted_Recovery_completed_with_errors_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recovery canceled..
        /// </summary>
        internal static string FrmRecovery_btnCancel_Click_Recovery_canceled {
            get { return ResourceManager.GetString("FrmRecovery_btnCancel_Click_Recovery_canceled", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Directory "{0}" doesn't exist..
        /// </summary>
        internal static string FrmRecovery_btnOpenFolder_Click_Directory___0___doesn_t_exist {
            get { return ResourceManager.GetString("FrmRecovery_btnOpenFolder_Click_Directory___0___doesn_t_exist", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pause.
        /// </summary>
        internal static string FrmRecovery_btnPause_Click_Pause {
            get { return ResourceManager.GetString("FrmRecovery_btnPause_Click_Pause", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recovery paused..
        /// </summary>
        internal static string FrmRecovery_btnPause_Click_Recovery_paused {
            get { return ResourceManager.GetString("FrmRecovery_btnPause_Click_Recovery_paused", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recovery resumed..
        /// </summary>
        internal static string FrmRecovery_btnPause_Click_Recovery_resumed {
            get { return ResourceManager.GetString("FrmRecovery_btnPause_Click_Recovery_resumed", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Resume.
        /// </summary>
        internal static string FrmRecovery_btnPause_Click_Resume {
            get { return ResourceManager.GetString("FrmRecovery_btnPause_Click_Resume", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to delete the selected items from the backup?.
        /// </summary>
        internal static string MB_DeleteProgress_Question_Delete {
            get { return ResourceManager.GetString("MB_DeleteProgress_Question_Delete", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to delete the whole folder from the backup?.
        /// </summary>
        internal static string MB_DeleteProgress_Question_DeleteSearchedFolder {
            get { return ResourceManager.GetString("MB_DeleteProgress_Question_DeleteSearchedFolder", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to abort the recovery?.
        /// </summary>
        internal static string MB_RecoverProgress_Question_Abort {
            get { return ResourceManager.GetString("MB_RecoverProgress_Question_Abort", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string RecoveryControl_CreateListViewItem_Error {
            get { return ResourceManager.GetString("RecoveryControl_CreateListViewItem_Error", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date.
        /// </summary>
        internal static string RecoveryControl_RecoveryControl_Date {
            get { return ResourceManager.GetString("RecoveryControl_RecoveryControl_Date", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string RecoveryControl_RecoveryControl_Name {
            get { return ResourceManager.GetString("RecoveryControl_RecoveryControl_Name", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        internal static string RecoveryControl_RecoveryControl_Size {
            get { return ResourceManager.GetString("RecoveryControl_RecoveryControl_Size", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        internal static string RecoveryControl_RecoveryControl_Type {
            get { return ResourceManager.GetString("RecoveryControl_RecoveryControl_Type", resourceCulture); }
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
        ///   Looks up a localized string similar to Ultra safe read more text.
        /// </summary>
        internal static string UltraSafeReadMore_Text {
            get { return ResourceManager.GetString("UltraSafeReadMore_Text", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Full name must have length from 2 to 30, begin with a letter and may contain alphabets, spaces, periods and hyphens..
        /// </summary>
        internal static string SignInStepPresenter_CreateValidationRules_Full_name_must_have_length_from_2_to_30__begin_with_a_letter_and_may_contain_alphabets__spaces__periods_and_hyphens_ {
            get { return ResourceManager.GetString("SignInStepPresenter_CreateValidationRules_Full_name_must_have_length_from_2_to_30__begin_with_a_letter_and_may_contain_alphabets__spaces__periods_and_hyphens_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Email must have length from 5 to 50 characters and have valid email format..
        /// </summary>
        internal static string SignInStepPresenter_CreateValidationRules_Email_must_have_length_from_5_to_50_characters_and_have_valid_email_format_ {
            get { return ResourceManager.GetString("SignInStepPresenter_CreateValidationRules_Email_must_have_length_from_5_to_50_characters_and_have_valid_email_format_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password is not strong enough..
        /// </summary>
        internal static string SignInStepPresenter_CreateValidationRules_ {
            get { return ResourceManager.GetString("SignInStepPresenter_CreateValidationRules_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password and confirm password must match..
        /// </summary>
        internal static string SignInStepPresenter_CreateValidationRules_Password_and_confirm_password_must_match_ {
            get { return ResourceManager.GetString("SignInStepPresenter_CreateValidationRules_Password_and_confirm_password_must_match_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Phone number must have length from 7 to 20 and may contain digits or ( ) + - ..
        /// </summary>
        internal static string SignInStepPresenterBusiness_CreateValidationRules_Phone_number_must_have_length_from_7_to_20_and_may_contain_digits_or________ {
            get { return ResourceManager.GetString("SignInStepPresenterBusiness_CreateValidationRules_Phone_number_must_have_length_from_7_to_20_and_may_contain_digits_or________", resourceCulture); }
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

        internal static string LiveProtect_Name {
            get { return ResourceManager.GetString("LiveProtect_Name", resourceCulture); }
        }

        internal static string ProtectFullVersionUntilTemplate {
            get { return ResourceManager.GetString("ProtectFullVersionUntilTemplate", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Finish.
        /// </summary>
        internal static string Wizard_FinishButton_Text {
            get { return ResourceManager.GetString("Wizard_FinishButton_Text", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Next &gt;.
        /// </summary>
        internal static string Wizard_NextButton_Text {
            get { return ResourceManager.GetString("Wizard_NextButton_Text", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sizes of some network folders in the backup set could not be calculated..
        /// </summary>
        internal static string CouldNotCalculateBackupSetOnNetworkFolders {
            get { return ResourceManager.GetString("CouldNotCalculateBackupSetOnNetworkFolders", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} was deleted or moved..
        /// </summary>
        internal static string FrmSmartScannerResults_OpenNode_0_was_deleted_or_moved_FormatMsg {
            get { return ResourceManager.GetString("FrmSmartScannerResults_OpenNode_0_was_deleted_or_moved_FormatMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The cache will be cleaned at the next backup..
        /// </summary>
        internal static string CacheWillBeCleanedOnBackup {
            get { return ResourceManager.GetString("CacheWillBeCleanedOnBackup", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot connect to the backup service..
        /// </summary>
        internal static string CannotConnectToWinService {
            get { return ResourceManager.GetString("CannotConnectToWinService", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimal threshold for IntelliCache should not exceed the maximum threshold..
        /// </summary>
        internal static string Options_IntlCache_Minimal_threshold_for_Intellicahce_should_not_exceed_maximum_threshold {
            get { return ResourceManager.GetString("Options_IntlCache_Minimal_threshold_for_Intellicahce_should_not_exceed_maximum_threshold", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The account type of an account that signs in through single sign-on cannot be changed here..
        /// </summary>
        internal static string FrmChangeAccountType_DisabledBecauseSsoAccount {
            get { return ResourceManager.GetString("FrmChangeAccountType_DisabledBecauseSsoAccount", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please wait....
        /// </summary>
        internal static string OptionsChangeAccountType_OptionsChangeAccountType_Load_Please_wait_Msg {
            get { return ResourceManager.GetString("OptionsChangeAccountType_OptionsChangeAccountType_Load_Please_wait_Msg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please wait....
        /// </summary>
        internal static string OptionsChangeAccountType_btnApplyChanges_Click_Please_wait_Msg {
            get { return ResourceManager.GetString("OptionsChangeAccountType_btnApplyChanges_Click_Please_wait_Msg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Account type successfully changed to {0}..
        /// </summary>
        internal static string OptionsChangeAccountType_btnApplyChanges_Click_Account_type_successfully_changed_to_FormatMsg {
            get { return ResourceManager.GetString("OptionsChangeAccountType_btnApplyChanges_Click_Account_type_successfully_changed_to_FormatMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to CD drives are not allowed..
        /// </summary>
        internal static string CdDrivesNotAllowed {
            get { return ResourceManager.GetString("CdDrivesNotAllowed", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to MB.
        /// </summary>
        internal static string OptionsThrottling_InitializeSizeUnitList_MB {
            get { return ResourceManager.GetString("OptionsThrottling_InitializeSizeUnitList_MB", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to GB.
        /// </summary>
        internal static string OptionsThrottling_InitializeSizeUnitList_GB {
            get { return ResourceManager.GetString("OptionsThrottling_InitializeSizeUnitList_GB", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Kb/s.
        /// </summary>
        internal static string OptionsSpeedThrottling_InitializeSizeUnitList_KbS {
            get { return ResourceManager.GetString("OptionsSpeedThrottling_InitializeSizeUnitList_KbS", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mb/s.
        /// </summary>
        internal static string OptionsSpeedThrottling_InitializeSizeUnitList_MbS {
            get { return ResourceManager.GetString("OptionsSpeedThrottling_InitializeSizeUnitList_MbS", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please set the daily traffic limit to at least {0} MB..
        /// </summary>
        internal static string OptionsThrottling_ValidateOption_Please_set_daily_traffic_limit_to_at_least_MB_FOrmatMsg {
            get { return ResourceManager.GetString("OptionsThrottling_ValidateOption_Please_set_daily_traffic_limit_to_at_least_MB_FOrmatMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please set the speed bandwidth limit to at least {0} Kb/s..
        /// </summary>
        internal static string OptionsThrottling_ValidateOption_Please_set_speed_bandwitdth_limit_to_at_least_Kb_FOrmatMsg {
            get { return ResourceManager.GetString("OptionsThrottling_ValidateOption_Please_set_speed_bandwitdth_limit_to_at_least_Kb_FOrmatMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to delete backupset.
        /// </summary>
        internal static string BackupBaseViewModel_RemoveBackupset_Unable_to_delete_backupset {
            get { return ResourceManager.GetString("BackupBaseViewModel_RemoveBackupset_Unable_to_delete_backupset", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} backupset successfully deleted..
        /// </summary>
        internal static string BackupBaseViewModel_RemoveBackupset__0__backupset_successfully_deleted_ {
            get { return ResourceManager.GetString("BackupBaseViewModel_RemoveBackupset__0__backupset_successfully_deleted_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} backupset will be completely deleted.{1}Do you want to continue?.
        /// </summary>
        internal static string BackupBaseViewModel_RemoveBackupset__0__backupset_will_be_completely_deleted__1__Do_you_want_to_continue_ {
            get { return ResourceManager.GetString("BackupBaseViewModel_RemoveBackupset__0__backupset_will_be_completely_deleted__1__Do_you_want_to_continue_", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Never.
        /// </summary>
        internal static string ExchangeBackupViewModel_GetLastBackupDate_Never {
            get { return ResourceManager.GetString("ExchangeBackupViewModel_GetLastBackupDate_Never", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to MS Exchange.
        /// </summary>
        internal static string ExchangeBackupViewModel_StartRemoveBackupExecute_MS_Exchange {
            get { return ResourceManager.GetString("ExchangeBackupViewModel_StartRemoveBackupExecute_MS_Exchange", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Never.
        /// </summary>
        internal static string FileBackupViewModel_GetLastBackupDate_Never {
            get { return ResourceManager.GetString("FileBackupViewModel_GetLastBackupDate_Never", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to File and Folder.
        /// </summary>
        internal static string FileBackupViewModel_StartRemoveBackupExecute_File_and_Folder {
            get { return ResourceManager.GetString("FileBackupViewModel_StartRemoveBackupExecute_File_and_Folder", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unlimited.
        /// </summary>
        internal static string GenericHomePageViewModel_AccountSizeText_Unlimited {
            get { return ResourceManager.GetString("GenericHomePageViewModel_AccountSizeText_Unlimited", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to  Account.
        /// </summary>
        internal static string GenericHomePageViewModel_AccountTypeText__Account {
            get { return ResourceManager.GetString("GenericHomePageViewModel_AccountTypeText__Account", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to  Trial.
        /// </summary>
        internal static string GenericHomePageViewModel_AccountTypeText__Trial {
            get { return ResourceManager.GetString("GenericHomePageViewModel_AccountTypeText__Trial", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Advanced Folder Backup.
        /// </summary>
        internal static string GenericHomePageView_AdvancedFolderBackup_Label_Content {
            get { return ResourceManager.GetString("GenericHomePageView_AdvancedFolderBackup_Label_Content", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bare Metal Backup.
        /// </summary>
        internal static string GenericHomePageView_BareMetal_Label_Content {
            get { return ResourceManager.GetString("GenericHomePageView_BareMetal_Label_Content", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to File and Folder Backup.
        /// </summary>
        internal static string GenericHomePageView_FileFolderBackup_Label_Content {
            get { return ResourceManager.GetString("GenericHomePageView_FileFolderBackup_Label_Content", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to MS Exchange Backup.
        /// </summary>
        internal static string GenericHomePageView_MSExchangeBackup_Label_Content {
            get { return ResourceManager.GetString("GenericHomePageView_MSExchangeBackup_Label_Content", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to MS SQL Server Backup.
        /// </summary>
        internal static string GenericHomePageView_SqlServerBackup_Label_Content {
            get { return ResourceManager.GetString("GenericHomePageView_SqlServerBackup_Label_Content", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Never.
        /// </summary>
        internal static string ImageStreamViewModel_GetLastBackupDate_Never {
            get { return ResourceManager.GetString("ImageStreamViewModel_GetLastBackupDate_Never", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Advanced folder.
        /// </summary>
        internal static string ImageStreamViewModel_StartRemoveBackupExecute_Advanced_folder {
            get { return ResourceManager.GetString("ImageStreamViewModel_StartRemoveBackupExecute_Advanced_folder", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last backup:.
        /// </summary>
        internal static string LastBackup {
            get { return ResourceManager.GetString("LastBackup", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to MS Exchange backup is not available on this computer..
        /// </summary>
        internal static string MSExchangeBackupViewModel_WhyUnavailableExplanation {
            get { return ResourceManager.GetString("MSExchangeBackupViewModel_WhyUnavailableExplanation", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to MS SQL Server backup is not available on this computer..
        /// </summary>
        internal static string MSSQLBackupViewModel_WhyUnavailableExplanation {
            get { return ResourceManager.GetString("MSSQLBackupViewModel_WhyUnavailableExplanation", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No Internet connection..
        /// </summary>
        internal static string NoInternet {
            get { return ResourceManager.GetString("NoInternet", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to This wizard requires administrator privileges..
        /// </summary>
        internal static string ServerWizard_Requires_Administrator_Privilegies_Message {
            get { return ResourceManager.GetString("ServerWizard_Requires_Administrator_Privilegies_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Never.
        /// </summary>
        internal static string SqlBackupViewModel_GetLastBackupDate_Never {
            get { return ResourceManager.GetString("SqlBackupViewModel_GetLastBackupDate_Never", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to MS SQL Server.
        /// </summary>
        internal static string SqlBackupViewModel_StartRemoveBackupExecute_MS_SQL_Server {
            get { return ResourceManager.GetString("SqlBackupViewModel_StartRemoveBackupExecute_MS_SQL_Server", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Welcome to {0}.
        /// </summary>
        internal static string WelcomePage_Title {
            get { return ResourceManager.GetString("WelcomePage_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Return to Home Page.
        /// </summary>
        internal static string WizardView_ReturnToHomePageButton_Text {
            get { return ResourceManager.GetString("WizardView_ReturnToHomePageButton_Text", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create a bare metal recovery ISO.
        /// </summary>
        internal static string WizardsHome_BaremetalCreateISODescription {
            get { return ResourceManager.GetString("WizardsHome_BaremetalCreateISODescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure File and Folder Backup.
        /// </summary>
        internal static string WizardsHome_ConfigFileFolderBackup {
            get { return ResourceManager.GetString("WizardsHome_ConfigFileFolderBackup", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure Advanced Folder Backup.
        /// </summary>
        internal static string WizardsHome_ConfigImageStreamBackup {
            get { return ResourceManager.GetString("WizardsHome_ConfigImageStreamBackup", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure MS Exchange Backup.
        /// </summary>
        internal static string WizardsHome_ExchangeDescription {
            get { return ResourceManager.GetString("WizardsHome_ExchangeDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exit.
        /// </summary>
        internal static string WizardsHome_Exit {
            get { return ResourceManager.GetString("WizardsHome_Exit", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure Bare Metal Backup.
        /// </summary>
        internal static string WizardsHome_JalleroDescription {
            get { return ResourceManager.GetString("WizardsHome_JalleroDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Configure MS SQL Server Backup.
        /// </summary>
        internal static string WizardsHome_MsSqlDescription {
            get { return ResourceManager.GetString("WizardsHome_MsSqlDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Run MS Exchange Backup.
        /// </summary>
        internal static string WizardsHome_RunExchangeBackup {
            get { return ResourceManager.GetString("WizardsHome_RunExchangeBackup", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Run File and Folder Backup.
        /// </summary>
        internal static string WizardsHome_RunFileFolderBackup {
            get { return ResourceManager.GetString("WizardsHome_RunFileFolderBackup", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Run Advanced Folder Backup.
        /// </summary>
        internal static string WizardsHome_RunImageStreamBackup {
            get { return ResourceManager.GetString("WizardsHome_RunImageStreamBackup", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Run Bare Metal Backup.
        /// </summary>
        internal static string WizardsHome_RunJalleroBackup {
            get { return ResourceManager.GetString("WizardsHome_RunJalleroBackup", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Run MS SQL Server Backup.
        /// </summary>
        internal static string WizardsHome_RunSqlBackup {
            get { return ResourceManager.GetString("WizardsHome_RunSqlBackup", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimize.
        /// </summary>
        internal static string WizardsHome_Minimize {
            get { return ResourceManager.GetString("WizardsHome_Minimize", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Display logs.
        /// </summary>
        internal static string WizardsHome_DisplayLogs {
            get { return ResourceManager.GetString("WizardsHome_DisplayLogs", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Menu.
        /// </summary>
        internal static string WizardsHome_Menu {
            get { return ResourceManager.GetString("WizardsHome_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Restore your backed up files.
        /// </summary>
        internal static string WizardsHome_RecoverDescription {
            get { return ResourceManager.GetString("WizardsHome_RecoverDescription", resourceCulture); }
        }
    }
}

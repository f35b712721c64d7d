/*
 * Turns ResultCode values into text taken from the project resources, and offers success checks.
 * The static constructor fills a static dictionary through SetResources, and SetResources can be
 * called again later to rebuild it. Description reads that dictionary and falls back to the enum's
 * own name for codes that have no entry. MethodResult.Description and MethodResult.ToString use
 * Description to turn the integer Result into readable text. MethodResult.IsSuccess delegates to
 * IsSuccess here.
 */
using System.Collections.Generic;
using VALSAFEN.Contracts.Shared.Properties;

namespace VALSAFEN.Contracts.Shared
{
    /// <summary>
    /// Extension methods for <see cref="ResultCode" />.
    /// </summary>
    public static class ResultCodeExtensions
    {
        /// <summary>
        /// Lookup from code to text. It is readonly, so the same instance is cleared and refilled
        /// in place rather than replaced, and Description always reads this one object.
        /// </summary>
        private static readonly Dictionary<ResultCode,string> descriptions = new Dictionary<ResultCode, string>();
        /// <summary>
        /// Lock object for SetResources only. Description reads the dictionary without taking it.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Runs before the first use of any member, so Description never sees the dictionary before
        /// it is filled.
        /// </summary>
        static ResultCodeExtensions()
        {
            SetResources();
        }

        /// <summary>
        /// Public so the table can be refilled after startup. The resource strings are read at the
        /// moment this runs, so the texts match the resources as they were during the last call.
        /// </summary>
        public static void SetResources()
        {
            // Two concurrent rebuilds could otherwise interleave their Clear and Add calls.
            // Dictionary.Add would then throw ArgumentException on a key the other thread had
            // already added.
            lock (syncRoot)
            {
                // Needed on every call after the first: without it, re-adding Success would throw
                // because the key already exists.
                descriptions.Clear();
                // Each code is added once. A code missing from this list still works in
                // Description, but it shows its enum name instead of resource text.
                descriptions.Add(ResultCode.Success, Resources.ResultCodeExtensions_ResultCodeExtensions_Operation_succeed_);
                descriptions.Add(ResultCode.UnexpectedError, Resources.ResultCodeExtensions_ResultCodeExtensions_Unexpected_error_occurred_during_WebMethod_call_);
                descriptions.Add(ResultCode.InvalidInputParameters, Resources.ResultCodeExtensions_ResultCodeExtensions_Input_parameters_did_not_pass_validation_rules_);
                descriptions.Add(ResultCode.InvalidSoapCredentials, Resources.ResultCodeExtensions_ResultCodeExtensions_The_SOAP_credentials_that_have_passed_when_calling_the_method_are_not_valid_);
                descriptions.Add(ResultCode.InvalidSoapCredentialsOrIPAddress, Resources.ResultCodeExtensions_ResultCodeExtensions_Either_the_SOAP_credentials_that_have_passed_when_calling_the_method_are_not_valid_or_IP_address_of_the_caller_is_not_allowed_by_the_VALSAFEN_);
                descriptions.Add(ResultCode.InvalidAuthToken, Resources.ResultCodeExtensions_ResultCodeExtensions_The_token_that_have_passed_when_calling_the_method_is_not_valid_);
                descriptions.Add(ResultCode.ProcessNotFound, Resources.ResultCodeExtensions_ResultCodeExtensions_Process_with_specified_Guid_was_not_found_);
                descriptions.Add(ResultCode.UserNotFound, Resources.ResultCodeExtensions_ResultCodeExtensions_The_user_with_specified_name_was_not_found_);
                descriptions.Add(ResultCode.InvalidUserPassword, Resources.ResultCodeExtensions_ResultCodeExtensions_The_specified_password_for_the_user_is_not_correct_);
                descriptions.Add(ResultCode.PaymentPlanNotFound, Resources.ResultCodeExtensions_ResultCodeExtensions_Payment_plan_with_specified_ID_was_not_found_);
                descriptions.Add(ResultCode.EntityNotFound, Resources.ResultCodeExtensions_ResultCodeExtensions_Entity_with_specified_ID_was_not_found_);
                descriptions.Add(ResultCode.AccountEntityMismatch, Resources.ResultCodeExtensions_ResultCodeExtensions_Account_s_Entity_does_not_match_provided_credentials_);
                descriptions.Add(ResultCode.InvalidUserNameOrPassword, Resources.ResultCodeExtensions_ResultCodeExtensions_Supplied_user_name_or_password_is_not_valid_);
                descriptions.Add(ResultCode.CustomerTypeCodeNotFound, Resources.ResultCodeExtensions_ResultCodeExtensions_Unable_find_Customer_Type_Code_by_code_value_);
                descriptions.Add(ResultCode.InvalidParameterUserName, Resources.ResultCodeExtensions_ResultCodeExtensions_User_name_should_have_length_from_3_to_50_and_may_only_letters__numbers__underscores__must_begin_and_end_with_letter_or_number__);
                descriptions.Add(ResultCode.InvalidParameterUserPassword, Resources.ResultCodeExtensions_ResultCodeExtensions_Password_should_have_length_from_6_to_20_and_may_contain_any_characters_except_spaces_);
                descriptions.Add(ResultCode.PaymentPlanEntityMismatch, Resources.ResultCodeExtensions_ResultCodeExtensions_Passed_PaymentPlanID_is_invalid_because_it_is_defined_under_different_Entity_);
                descriptions.Add(ResultCode.UserAccountAlreadyCanceled, Resources.ResultCodeExtensions_ResultCodeExtensions_Cannot_cancel_account_that_has_been_already_canceled_);
                descriptions.Add(ResultCode.PaymentPlanIsNotAllowedForUser, Resources.ResultCodeExtensions_ResultCodeExtensions_The_user_is_not_allowed_to_upgrade_to_the_specified_payment_plan_);
                descriptions.Add(ResultCode.AccountHasNoPaymentProfile, Resources.ResultCodeExtensions_ResultCodeExtensions_Cannot_change_CreditCard_information_because_specified_account_does_not_have_payment_profile_at_billing_service_);
                descriptions.Add(ResultCode.UserNameAlreadyTaken, Resources.ResultCodeExtensions_ResultCodeExtensions_The_specified_user_name_already_exists_in_the_system_);
                descriptions.Add(ResultCode.LicenseKeyCannotBeEmpty, Resources.ResultCodeExtensions_ResultCodeExtensions_Empty_license_key_is_specified_when_creating_account_for_entity_that_requires_license_key_integration_);
                descriptions.Add(ResultCode.LicenseKeyLimitReached, Resources.ResultCodeExtensions_ResultCodeExtensions_System_reached_max_amount_of_registered_accounts_with_the_specified_licence_key_);
                descriptions.Add(ResultCode.TrialPaymentPlanNotFound, Resources.ResultCodeExtensions_ResultCodeExtensions_There_is_no_trial_payment_plan_for_specified_customer_type_);
                descriptions.Add(ResultCode.AccountIsNotCanceled, Resources.ResultCodeExtensions_ResultCodeExtensions_Uncancel_operation_for_non_cancelled_account_is_not_allowed_);
                descriptions.Add(ResultCode.InvalidFileID, Resources.ResultCodeExtensions_ResultCodeExtensions_Specified_FileID_does_not_exist_);
                descriptions.Add(ResultCode.RecoverySizeLimitExceeded, Resources.ResultCodeExtensions_ResultCodeExtensions_The_size_of_recovered_file_exceeds_the_limit_defined_for_online_recovery_);
                descriptions.Add(ResultCode.InvalidShareID, Resources.ResultCodeExtensions_ResultCodeExtensions_The_specified_ShareID_does_not_exist_);
                descriptions.Add(ResultCode.PageSizeExceedsMaxAllowedValue, Resources.ResultCodeExtensions_ResultCodeExtensions_);
                descriptions.Add(ResultCode.InvalidFolderPath, Resources.ResultCodeExtensions_ResultCodeExtensions_The_specified_folder_path_does_not_exist_);
                descriptions.Add(ResultCode.InvalidFileVersionID, Resources.ResultCodeExtensions_ResultCodeExtensions_Specified_FileVersionID_does_not_exist_);
                descriptions.Add(ResultCode.DefaultSettingsNotFound, Resources.ResultCodeExtensions_ResultCodeExtensions_Default_settings_for_specified_customer_type_code_does_not_exist_);
                descriptions.Add(ResultCode.DefaultSettingsAlreadyExists, Resources.ResultCodeExtensions_ResultCodeExtensions_Default_settings_for_specified_customer_type_code_has_exists_already_);
                descriptions.Add(ResultCode.DuplicateBackupSessionKey, Resources.ResultCodeExtensions_ResultCodeExtensions_The_entry_already_exists_for_the_same_file_having_the_same_session_key_);
                descriptions.Add(ResultCode.UserIsEntityAdministrator, Resources.ResultCodeExtensions_ResultCodeExtensions_The_specified_user_is_already_VALSAFEN_business_administrator_);
                descriptions.Add(ResultCode.UserIsSubaccount, Resources.ResultCodeExtensions_ResultCodeExtensions_The_specified_user_is_subaccount_);
                descriptions.Add(ResultCode.EntityIsCreatedButRequiredLicensesAreNotAssigned, Resources.ResultCodeExtensions_ResultCodeExtensions_Ordered_licenses_number_was_not_assigned_on_new_entity_);
                descriptions.Add(ResultCode.EntityQuotaOutOfRange, Resources.ResultCodeExtensions_ResultCodeExtensions_Attempt_to_set_Entity_quota_what_does_not_belong_to_allowed_range_);
                descriptions.Add(ResultCode.InactiveAdminAccount, Resources.ResultCodeExtensions_ResultCodeExtensions_Inactive_admin_account);
                descriptions.Add(ResultCode.InvalidAdminUserNameOrPassword, Resources.ResultCodeExtensions_ResultCodeExtensions_Invalid_admin_account_login_or_password);
                descriptions.Add(ResultCode.UserAccountIsUltrasafe, Resources.ResultCodeExtensions_ResultCodeExtensions_This_feature_is_not_available_for_Ultrasafe_user_accounts);
                descriptions.Add(ResultCode.InvalidPrivateKeyHash, Resources.ResultCodeExtensions_ResultCodeExtensions_Passphrase_verification_failed_);
                descriptions.Add(ResultCode.AccountIsNotEmpty, Resources.ResultCodeExtensions_ResultCodeExtensions_Cannot_apply_requested_change_because_your_account_is_already_in_use_);
                descriptions.Add(ResultCode.InvalidEncryptionKeyHash, Resources.ResultCodeExtensions_ResultCodeExtensions_encryption_key_is_not_valid_);
            }
        }

        /// <summary>
        /// Gets the error description.
        /// </summary>
        public static string Description(this ResultCode resultCode)
        {
            // TryGetValue avoids a KeyNotFoundException for codes that have no entry.
            string result;
            // For an int cast to ResultCode that matches no enum member, ToString returns the
            // number itself. For example, a MethodResult with Result 999 that matches no member
            // gets the description "999".
            return descriptions.TryGetValue(resultCode, out result) ? result : resultCode.ToString();
        }


        /// <summary>
        /// Returns true if <see cref="ResultCode" /> is <see cref="ResultCode.Success" />.
        /// </summary>
        public static bool IsSuccess(this ResultCode resultCode)
        {
            // Only Success counts as success. Every other value, including an undefined number, is
            // treated as a failure.
            return resultCode == ResultCode.Success;
        }


        /// <summary>
        /// Returns true if <see cref="ResultCode" /> is not <see cref="ResultCode.Success" />.
        /// </summary>
        public static bool Failed(this ResultCode resultCode)
        {
            // Always the exact negation of IsSuccess.
            return resultCode != ResultCode.Success;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters.Core;
using DorbeVex.Client.Library.MVP.Presenters.Validation;
using DorbeVex.Client.Library.Properties;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The sign-in step's page: the sign-in and sign-up fields are the step's own (each setter
    /// validates the step). The sign-up rules report through the *Error properties (IDataErrorInfo),
    /// each once its field has been typed in; an edition adds its rules (057 the phone number).
    /// </summary>
    public class SignInStepPresenter : WizardStepPresenter<SignInStep, ISignInStepView>, ISignInStepPresenter
    {
        private readonly List<ValidationRule> rules;
        private bool signInExpanded = true;
        private bool signUpExpanded;

        public SignInStepPresenter(SignInStep step) : base(step)
        {
            rules = CreateValidationRules().ToList();
        }

        protected virtual IEnumerable<ValidationRule> CreateValidationRules()
        {
            return new List<ValidationRule>
            {
                new RelayValidationRule(nameof(SignUpFullNameError), Resources.SignInStepPresenter_CreateValidationRules_Full_name_must_have_length_from_2_to_30__begin_with_a_letter_and_may_contain_alphabets__spaces__periods_and_hyphens_, () => SignUpFullName.IsFullName()),
                new RelayValidationRule(nameof(SignUpEmailError), Resources.SignInStepPresenter_CreateValidationRules_Email_must_have_length_from_5_to_50_characters_and_have_valid_email_format_, () => SignUpEmail.IsEmail()),
                new RelayValidationRule(nameof(SignUpPasswordError), Resources.SignInStepPresenter_CreateValidationRules_, () => SignUpPassword.IsStrongPassword()),
                new RelayValidationRule(nameof(SignUpConfirmPasswordError), Resources.SignInStepPresenter_CreateValidationRules_Password_and_confirm_password_must_match_, () => SignUpPassword == SignUpConfirmPassword)
            };
        }

        /// <summary>
        /// The phone number is asked only where an edition needs it.
        /// </summary>
        protected virtual bool ShouldHidePhoneNumber
        {
            get { return true; }
        }

        public string SignInLoginValidationHint
        {
            get { return Resources.SignInStepPresenter_SignInLoginValidationHint_Login_email_must_have_length_from_5_to_50_and_may_contain_alphabets__integers_or_; }
        }

        public string SingInPasswordValidationHint
        {
            get { return Resources.SignInStepPresenter_SingInPasswordValidationHint_; }
        }

        public string SignUpFullNameError { get { return ErrorOf(nameof(SignUpFullNameError)); } }

        public string SignUpEmailError { get { return ErrorOf(nameof(SignUpEmailError)); } }

        public string SignUpPasswordError { get { return ErrorOf(nameof(SignUpPasswordError)); } }

        public string SignUpConfirmPasswordError { get { return ErrorOf(nameof(SignUpConfirmPasswordError)); } }

        public string SignUpPhoneError { get { return ErrorOf(nameof(SignUpPhoneError)); } }

        public override string this[string columnName]
        {
            get { return ErrorOf(columnName + "Error"); }
        }

        public override string Error
        {
            get { return rules.Where(r => !r.Ignore && !r.Validate(this)).Select(r => r.Description).FirstOrDefault(); }
        }

        private string ErrorOf(string propertyName)
        {
            return rules.Where(r => r.PropertyName == propertyName && !r.Ignore && !r.Validate(this)).Select(r => r.Description).FirstOrDefault();
        }

        /// <summary>
        /// A field typed in brings its rules into play.
        /// </summary>
        private void Touched(string propertyName)
        {
            foreach (var rule in rules.Where(r => r.PropertyName == propertyName + "Error"))
            {
                rule.Ignore = false;
            }
            OnPropertyChanged(string.Empty);
        }

        public string SignInLogin
        {
            get { return Step.SignInLogin; }
            set { Step.SignInLogin = value; OnPropertyChanged(string.Empty); }
        }

        public string SignInPassword
        {
            get { return Step.SignInPassword; }
            set { Step.SignInPassword = value; OnPropertyChanged(string.Empty); }
        }

        public string[] SignInLogins
        {
            get { return Step.SignInLogins; }
        }

        public string SignUpFullName
        {
            get { return Step.SignUpFullName; }
            set { Step.SignUpFullName = value; Touched(nameof(SignUpFullName)); }
        }

        public string SignUpEmail
        {
            get { return Step.SignUpEmail; }
            set { Step.SignUpEmail = value; Touched(nameof(SignUpEmail)); }
        }

        public string SignUpPassword
        {
            get { return Step.SignUpPassword; }
            set { Step.SignUpPassword = value; Touched(nameof(SignUpPassword)); }
        }

        public string SignUpConfirmPassword
        {
            get { return Step.SignUpConfirmPassword; }
            set { Step.SignUpConfirmPassword = value; Touched(nameof(SignUpConfirmPassword)); }
        }

        public string SignUpPhone
        {
            get { return Step.SignUpPhone; }
            set { Step.SignUpPhone = value; Touched(nameof(SignUpPhone)); }
        }

        public string SignUpSecretQuestion
        {
            get { return Step.SignUpSecretQuestion; }
            set { Step.SignUpSecretQuestion = value; OnPropertyChanged(string.Empty); }
        }

        /// <summary>
        /// The first commit holds no list of questions: the question is typed in.
        /// </summary>
        public string[] SignUpSecretQuestions
        {
            get { return new string[0]; }
        }

        public string SignUpSecretAnswer
        {
            get { return Step.SignUpSecretAnswer; }
            set { Step.SignUpSecretAnswer = value; OnPropertyChanged(string.Empty); }
        }

        public bool SignUpIsUltraSafe
        {
            get { return Step.SignUpIsUltraSafe; }
            set { Step.SignUpIsUltraSafe = value; OnPropertyChanged(string.Empty); }
        }

        /// <summary>
        /// An ultra safe account keeps no secret question (045 Trial stores none for it).
        /// </summary>
        public bool SignUpEnableQuestionAnswer
        {
            get { return !Step.SignUpIsUltraSafe; }
        }

        public string UltraSafeHint
        {
            get { return Resources.UltraSafeReadMore_Text; }
        }

        public bool IsAdmin
        {
            get { return Step.IsAdmin; }
            set { Step.IsAdmin = value; OnPropertyChanged(string.Empty); }
        }

        public string AdminLogin
        {
            get { return Step.AdminLogin; }
            set { Step.AdminLogin = value; OnPropertyChanged(string.Empty); }
        }

        public bool AutoLogin
        {
            get { return Step.AutoLogin; }
            set { Step.AutoLogin = value; OnPropertyChanged(string.Empty); }
        }

        public bool SignInExpanded
        {
            get { return signInExpanded; }
            set
            {
                signInExpanded = value;
                signUpExpanded = !value;
                Step.IsSignIn = value;
                if (value)
                {
                    View.ShowSignInForm();
                }
                else
                {
                    View.ShowSignUpForm();
                    if (ShouldHidePhoneNumber) View.HidePhoneNumber();
                }
                OnPropertyChanged(string.Empty);
            }
        }

        public bool SignUpExpanded
        {
            get { return signUpExpanded; }
            set { SignInExpanded = !value; }
        }

        public void ClearLoginCredentials()
        {
            SignInLogin = string.Empty;
            SignInPassword = string.Empty;
        }

        public void UserTouchedLogin()
        {
            Touched(nameof(SignInLogin));
        }

        public void UserTouchedPassword()
        {
            Touched(nameof(SignInPassword));
        }

        /// <summary>
        /// An expired account is shown with its credentials (the edition's expired-account link);
        /// any other sign-in error the wizard shows as its message.
        /// </summary>
        public override bool HandleException(Exception exception)
        {
            var authException = exception as AuthException;
            if (authException == null || authException.AccountStatus != UserAccountStatus.AccountExpired)
            {
                return false;
            }
            View.ShowExpired(authException.Credentials);
            return true;
        }
    }
}

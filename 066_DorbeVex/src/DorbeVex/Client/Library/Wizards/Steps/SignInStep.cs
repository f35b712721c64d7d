/*
 * Wizard step for signing in, signing up, or signing in as an administrator on behalf of a given
 * login. Every field setter reruns Validate, which recomputes the cached flag that IsValid
 * returns, so validity follows the last edit. IsSignIn and IsSignUp are kept as opposites. Submit
 * refreshes the view bindings, then either registers a new account and switches the step to
 * sign-in with the new login prefilled, or signs in through the context. Subclasses can add checks
 * and post-actions through the virtual hooks. The view and presenter fields are set only by
 * GetPresenter.
 */
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    #region Account Signin Step

    public class SignInStep : WizardStep<IAccountContext>
    {
        #region Constructors

        public SignInStep()
        {
            // Prefills the last login from config; the setter runs Validate in sign-in mode, so
            // the step starts invalid until a password is entered.
            SignInLogin = Config.Instance.LastLogin;
        }

        public SignInStep(bool isAdmin)
        {
            // IsAdmin is assigned before the login so that the first Validate already demands
            // AdminLogin.
            IsAdmin = isAdmin;
            SignInLogin = Config.Instance.LastLogin;
        }

        #endregion

        #region Properties

        #region Overrides of WizardStep

        public override bool IsValid
        {
            get { return isValid; }
        }

        /// <summary>
        /// Cached result of the last Validate call; nothing else writes it.
        /// </summary>
        bool isValid;

        #endregion

        string signInLogin;

        public string SignInLogin
        {
            get
            {
                return signInLogin;
            }
            set
            {
                signInLogin = value;
                Validate();
            }
        }

        string signInPassword;

        public string SignInPassword
        {
            get
            {
                return signInPassword;
            }
            set
            {
                signInPassword = value;
                Validate();
            }
        }

        bool isSignUp;

        public bool IsSignUp
        {
            get
            {
                return isSignUp;
            }
            set
            {
                isSignUp = value;
                // Setting either mode flips the other, so exactly one of sign-in and sign-up is
                // true; sign-in is the default.
                isSignIn = !isSignUp;
                Validate();
            }
        }

        bool isSignIn = true;

        public bool IsSignIn
        {
            get
            {
                return isSignIn;
            }
            set
            {
                isSignIn = value;
                isSignUp = !isSignIn;
                Validate();
            }
        }

        string signUpPassword;

        public string SignUpPassword
        {
            get
            {
                return signUpPassword;
            }
            set
            {
                signUpPassword = value;
                Validate();
            }
        }

        string signUpConfirmPassword;

        public string SignUpConfirmPassword
        {
            get
            {
                return signUpConfirmPassword;
            }
            set
            {
                signUpConfirmPassword = value;
                Validate();
            }
        }

        string signUpSecretQuestion;

        public string SignUpSecretQuestion
        {
            get
            {
                return signUpSecretQuestion;
            }
            set
            {
                signUpSecretQuestion = value;
                Validate();
            }
        }

        string signUpSecretAnswer;

        public string SignUpSecretAnswer
        {
            get
            {
                return signUpSecretAnswer;
            }
            set
            {
                signUpSecretAnswer = value;
                Validate();
            }
        }

        string signUpFullName;

        public string SignUpFullName
        {
            get
            {
                return signUpFullName;
            }
            set
            {
                signUpFullName = value;
                Validate();
            }
        }

        bool isAdmin;

        /// <summary>
        /// Unlike the field setters, this one does not revalidate.
        /// </summary>
        public bool IsAdmin
        {
            get { return isAdmin; }
            set { isAdmin = value; }
        }

        string adminLogin;

        public string AdminLogin
        {
            get { return adminLogin; }
            set
            {
                adminLogin = value;
                Validate();
            }
        }

        string signUpEmail;

        public string SignUpEmail
        {
            get
            {
                return signUpEmail;
            }
            set
            {
                signUpEmail = value;
                Validate();
            }
        }

        protected string signUpPhone;

        public string SignUpPhone
        {
            get { return signUpPhone; }
            set
            {
                signUpPhone = value;
                Validate();
            }
        }

        bool signUpIsUltraSafe;

        public bool SignUpIsUltraSafe
        {
            get
            {
                return signUpIsUltraSafe;
            }
            set
            {
                signUpIsUltraSafe = value;
                Validate();
            }
        }

        public bool AutoLogin
        {
            get { return StepContext.IsAutoLogin; }
            set { StepContext.IsAutoLogin = value; }
        }

        /// <summary>
        /// Read from the context on every access.
        /// </summary>
        public string[] SignInLogins
        {
            get
            {
                return StepContext.GetAllLogins();
            }
        }

        ApplicationType signUpSignUpApplicationType;

        public ApplicationType SignUpSignUpApplicationType
        {
            get { return signUpSignUpApplicationType; }
            set { signUpSignUpApplicationType = value; }
        }
        #endregion

        #region Implementation

        #region Overrides of WizardStep

        public override void Submit()
        {
            //refresh bindings to ensure validate occurs first after user clicks
            if (view != null)
            {
                // Refreshing the bindings pushes pending view edits through the setters, so
                // Validate runs on the latest values before the submit proceeds.
                view.RefreshBindings();
            }

            if (StepContext == null) throw new WizardException("Source is null");
            if (IsSignUp)
            {
                var cred = new Credentials
                {
                    Login = SignUpEmail,
                    Password = SignUpPassword,
                };

                SignUp(cred);

                //reset fields after signup
                signUpPassword = signUpConfirmPassword = signUpFullName = signUpEmail = signUpSecretAnswer = signUpSecretQuestion = string.Empty;
                signUpIsUltraSafe = false;

                //switch to sign in for the user so he will be able to immediately login
                signInLogin = cred.Login;
                IsSignUp = false;

                AfterSignUp();
            }
            else
            {
                if (IsAdmin)
                {
                    // Admin sign-in sends AdminLogin with the password as credentials and passes
                    // SignInLogin as the account to open. This path does not clear the password or
                    // call AfterSignIn.
                    StepContext.LoginAsAdmin(new Credentials { Login = AdminLogin, Password = SignInPassword }, SignInLogin);
                }
                else
                {
                    var cred = new Credentials {Login = SignInLogin, Password = SignInPassword};
                    StepContext.SignIn(cred);
                    // The password is cleared only after SignIn returns; if SignIn throws, the
                    // password stays.
                    signInPassword = string.Empty;
                    Validate();

                    AfterSignIn();
                }
            }
        }

        /// <summary>
        /// Builds the sign-up details with zeros and empty strings for the fields this step does
        /// not collect. It adds the secret question only when the account is not ultra-safe and the
        /// presenter enables it, and runs the password check against email, login, phone and name
        /// before registering through the context.
        /// </summary>
        protected virtual void SignUp(Credentials credentials)
        {
            var signUpDetails = new SignUpDetails(
                signUpFullName,
                signUpEmail,
                signUpPhone,
                0,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                0,
                0,
                signUpIsUltraSafe,
                signUpSignUpApplicationType
            );

            if (!signUpIsUltraSafe && presenter.SignUpEnableQuestionAnswer)
            {
                signUpDetails.SetSecret(signUpSecretQuestion, signUpSecretAnswer);
            }

            UserPasswordValidation.ValidatePassword(new UserPasswordValidation.PasswordValidationData
            {
                Email = signUpEmail,
                Login = credentials.Login,
                Password = credentials.Password,
                PhoneNumber = signUpPhone,
                FirstName = signUpFullName,
            });

            StepContext.SignUp(credentials, signUpDetails);
        }

        protected virtual void AfterSignUp()
        {
        }

        protected virtual void AfterSignIn()
        {
        }

        protected void Validate()
        {
            if (IsSignUp)
            {
                var tempIsValid = !string.IsNullOrEmpty(signUpPassword)
                               && !string.IsNullOrEmpty(signUpFullName)
                               && !string.IsNullOrEmpty(signUpEmail)
                               && signUpPassword == signUpConfirmPassword
                               && signUpEmail.IsEmail()
                               && signUpPassword.IsStrongPassword()
                               && signUpFullName.IsFullName();

                tempIsValid &= AdditionalValidation();

                // The secret question and answer are required only when the account is not
                // ultra-safe and no presenter disables them; with no presenter they are required.
                if (signUpIsUltraSafe || (presenter != null && !presenter.SignUpEnableQuestionAnswer))
                {
                    isValid = tempIsValid;
                    return;
                }

                isValid = tempIsValid
                       && !string.IsNullOrEmpty(signUpSecretQuestion)
                       && signUpSecretAnswer.IsSecretAnswer();
            }
            else
            {
                // Sign-in needs a non-empty login and password that pass the username and password
                // format checks; admin mode also needs an admin login.
                isValid = !string.IsNullOrEmpty(signInLogin)
                       && !string.IsNullOrEmpty(signInPassword)
                       && signInLogin.IsUsername()
                       && signInPassword.IsPassword();

                if (IsAdmin)
                {
                    isValid = isValid && !string.IsNullOrEmpty(AdminLogin);
                }
            }
        }

        /// <summary>
        /// Hook whose result is ANDed into the sign-up result; the base version accepts everything.
        /// </summary>
        protected virtual bool AdditionalValidation()
        {
            return true;
        }

        public override IWizardStepPresenter GetPresenter()
        {
            // Keeps the view and presenter in fields so Submit can refresh bindings and Validate
            // and SignUp can read the presenter's question-and-answer setting.
            view = GetView();
            presenter = GetPresenterCore();
            view.Presenter = presenter;
            return presenter;
        }

        protected virtual SignInStepView GetView()
        {
            return new SignInStepView(IsAdmin);
        }

        protected virtual SignInStepPresenter GetPresenterCore()
        {
            return new SignInStepPresenter(this);
        }
        #endregion

        protected SignInStepView view;
        protected SignInStepPresenter presenter;

        #endregion
    }

    #endregion
}

using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// What the sign-up screen (039 SignUpViewModel) hands to IAccountContext.SignUp besides the
    /// credentials: the name, phone, ultrasafe flag and application type of a trial account, and the
    /// paid-plan slots (plan, card name, type, number, CVV, expiry), which that screen leaves empty.
    /// </summary>
    public class SignUpDetails
    {
        public SignUpDetails(string fullName, string email, string phone, int paymentPlanId, string nameOnCard, string creditCardType, string creditCardNumber, string cvv, int expirationMonth, int expirationYear, bool isUltraSafe, ApplicationType applicationType)
        {
            FullName = fullName;
            Email = email;
            Phone = phone;
            IsUltraSafe = isUltraSafe;
            ApplicationType = applicationType;
        }

        public string FullName { get; }

        public string Email { get; }

        public string Phone { get; }

        public bool IsUltraSafe { get; }

        public ApplicationType ApplicationType { get; }

        public string SecretQuestion { get; private set; } = string.Empty;

        public string SecretAnswer { get; private set; } = string.Empty;

        /// <summary>
        /// The secret question and answer (066 SignInStep sets them unless the account is ultra safe).
        /// </summary>
        public void SetSecret(string question, string answer)
        {
            SecretQuestion = question;
            SecretAnswer = answer;
        }
    }
}

/*
 * Sign-up data for a trial account, fixed at construction, since every setter is private.
 */
namespace VALSAFEN.Client.Core.Web.SignUp
{
    public class Trial
    {
        public Trial(string firstName, string email, bool isUltraSafe, string secretQuestion = "", string secretAnswer = "", string phoneNumber = "")
        {
            FirstName = firstName;
            Email = email;
            IsUltraSafe = isUltraSafe;
            // For an ultra-safe trial, the secret question and answer are forced to empty whatever
            // is passed. For example, Trial("Ann", "a@x", true, "Q", "A") stores empty strings for
            // both, while the phone number is kept in both cases.
            SecretQuestion = isUltraSafe ? "" : secretQuestion;
            SecretAnswer = isUltraSafe ? "" : secretAnswer;
            PhoneNumber = phoneNumber;
        }
        public string FirstName { get; private set; }
        public string Email { get; private set; }
        public bool IsUltraSafe { get; private set; }
        public string SecretQuestion { get; private set; }
        public string SecretAnswer { get; private set; }
        public string PhoneNumber { get; private set; }
    }
}

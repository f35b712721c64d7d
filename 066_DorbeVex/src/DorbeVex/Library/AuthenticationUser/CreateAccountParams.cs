/*
 * Carries the values for creating a user account as plain settable properties with no checks of
 * their own; unset strings stay null and the integer ids stay zero.
 */
namespace DorbeVex.Library.AuthenticationUser
{
    public class CreateAccountParams
    {
        public string FirstName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string CustomerTypeCode { get; set; }
        public string HowFound { get; set; }
        public bool IsUltraSafe { get; set; }
        public string LicenceKey { get; set; }
        public string Locale { get; set; }
        public int PaymentPlanId { get; set; }
        public string Phone { get; set; }
        public int ReferralUserId { get; set; }
        public string SecretQuestion { get; set; }
        public string Answer { get; set; }
    }
}

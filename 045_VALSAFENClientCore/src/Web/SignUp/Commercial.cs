/*
 * Sign-up data for a paid plan: the buyer's name, email, chosen payment plan and card details. The
 * constructor creates an empty CreditCard, so nested fields can be set without a null check unless
 * a caller replaces it with null.
 */
using System.Security;

namespace VALSAFEN.Client.Core.Web.SignUp
{
    public class Commercial
    {
        public Commercial()
        {
            CreditCard = new CreditCard();
        }

        public string FirstName { get; set; }
        public string Email { get; set; }
        public int PaymentPlanId { get; set; }
        public CreditCard CreditCard { get; set; }
    }

    /// <summary>
    /// The name, number and CVV are SecureString values, while the card type and expiry month and
    /// year are plain values.
    /// </summary>
    public class CreditCard
    {
        public SecureString NameOnCard { get; set; }
        public string CreditCardType { get; set; }
        public SecureString CreditCardNumber { get; set; }
        public SecureString CVV { get; set; }
        public int ExpirationMonth { get; set; }
        public int ExpirationYear { get; set; }
    }
}

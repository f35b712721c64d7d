using VALSAFEN.SDK.SharedConstants;

namespace DorbeVex.Client.Library.Events
{
    /// <summary>
    /// Message is sent when new account is created and is an account is first time logon
    /// </summary>
    public class NewAccountCreatedMessage
    {
        /// <summary>
        /// Readonly, so the name cannot change after the message is created.
        /// </summary>
        private readonly string accountName;


        /// <summary>
        /// The name is kept as given and is not checked for null or empty.
        /// </summary>
        public NewAccountCreatedMessage(string accountName)
        {
            this.accountName = accountName;
        }

        public string AccountName => accountName;
    }
}

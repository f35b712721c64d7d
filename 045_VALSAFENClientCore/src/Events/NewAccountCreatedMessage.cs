/*
 * Plain message object, not a bus event, carrying an account name set once.
 */
namespace VALSAFEN.Client.Core.Events
{
    public class NewAccountCreatedMessage
    {
        public string AccountName { get; }

        public NewAccountCreatedMessage(string accountName)
        {
            AccountName = accountName;
        }
    }
}

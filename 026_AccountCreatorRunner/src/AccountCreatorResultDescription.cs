/*
 * Pairs a Windows account with the outcome of processing it. The account is null when Run fails
 * before choosing one.
 */
namespace AccountCreatorRunner
{
    public class AccountCreatorResultDescription
    {
        public AccountCreatorResultDescription(WindowsAccount windowsAccount, AccountCreatorResult accountCreatorResult)
        {
            WindowsAccount = windowsAccount;
            AccountCreatorResult = accountCreatorResult;
        }

        public WindowsAccount WindowsAccount { get; }

        public AccountCreatorResult AccountCreatorResult { get; }
    }
}

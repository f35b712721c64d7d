/*
 * Outcomes of checking an entered key, from empty input through to unlocked.
 */
namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    public enum KeyUnlockStatus
    {
        Empty,
        WrongPassphrase,
        DoesNotMatchAccount,
        Unparseable,
        Parseable,
        Unlocked,
    }
}

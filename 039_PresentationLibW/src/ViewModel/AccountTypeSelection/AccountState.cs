/*
 * Names five account states: Empty, HasData, IsMax, IsPrime and SsoLocked.
 */
namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    public enum AccountState
    {
        Empty,
        HasData,
        IsMax,
        IsPrime,
        SsoLocked,
    }
}

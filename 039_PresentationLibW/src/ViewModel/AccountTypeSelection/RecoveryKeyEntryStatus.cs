namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// State of a recovery key entered by the user, from empty to matched.
    /// </summary>
    public enum RecoveryKeyEntryStatus
    {
        Empty,
        Unparseable,
        Parseable,
        DoesNotMatchAccount,
        Matched,
    }
}

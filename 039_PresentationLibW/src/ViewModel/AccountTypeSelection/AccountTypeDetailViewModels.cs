namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Detail panel of the Regular card: the view shows the card's texts; it carries no state.
    /// </summary>
    public sealed class RegularDetailViewModel
    {
    }

    /// <summary>
    /// Detail panel of the Ultra-Safe card: the view shows the card's texts; it carries no state.
    /// </summary>
    public sealed class UltraSafeDetailViewModel
    {
    }

    /// <summary>
    /// Read-only detail panel shown when the account already is Ultra-Safe Max.
    /// </summary>
    public sealed class UltraSafeMaxDetailViewModel
    {
    }
}

using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace PresentationLibW.ViewModel.AccountTypeSelection;

/// <summary>
/// Outcome of the account type selection dialog. The caller branches on
/// <see cref="Confirmed"/> and reads the new security type plus optional
/// passphrase from the same instance.
/// </summary>
public sealed class AccountTypeSelectionResult
{
    /// <summary>
    /// True when the user confirmed the selection.
    /// </summary>
    public bool Confirmed { get; set; }

    /// <summary>
    /// Selected target security type. Meaningful only when
    /// <see cref="Confirmed"/> is true.
    /// </summary>
    public SecurityTypeContract SelectedType { get; set; }

    /// <summary>
    /// Plaintext passphrase the user entered for an UltraSafeMax
    /// selection.
    /// </summary>
    public string? PassPhrase { get; set; }
}

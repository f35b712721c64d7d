/*
 * Why a passphrase was rejected: too short, mismatched, or None when accepted.
 */
namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    public enum PassphraseValidationFailure
    {
        None,
        TooShort,
        Mismatch,
    }
}

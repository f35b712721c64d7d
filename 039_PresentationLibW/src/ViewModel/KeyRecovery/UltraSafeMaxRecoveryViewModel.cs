using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.ViewModel;
using PresentationLibW.Properties;

namespace PresentationLibW.ViewModel.KeyRecovery;

/// <summary>
/// View model for the modal prompt that asks the user to enter their
/// UltraSafeMax passphrase. Encapsulates the encrypt + verify flow so the
/// XAML stays free of cryptography.
/// </summary>
public sealed class UltraSafeMaxRecoveryViewModel : NotificationObject
{
    private readonly Func<string, string> _protectSecret;
    private readonly Func<string, CancellationToken, Task> _verifySecret;

    private string? _passPhrase;
    private string? _errorMessage;
    private bool _isBusy;

    /// <summary>
    /// Constructs the view model with the two callbacks the dialog needs.
    /// </summary>
    /// <param name="protectSecret">
    /// Encrypts a plaintext secret.
    /// </param>
    /// <param name="verifySecret">
    /// Verifies the encrypted secret. Throws on failure.
    /// </param>
    /// <exception cref="ArgumentNullException">Either delegate was null.</exception>
    public UltraSafeMaxRecoveryViewModel(
        Func<string, string> protectSecret,
        Func<string, CancellationToken, Task> verifySecret)
    {
        _protectSecret = protectSecret ?? throw new ArgumentNullException(nameof(protectSecret));
        _verifySecret = verifySecret ?? throw new ArgumentNullException(nameof(verifySecret));
    }

    /// <summary>
    /// User-facing instructions rendered above the passphrase box.
    /// </summary>
    public string Instruction => Resources.KeyRecovery_UltraSafeMax_Instruction;

    /// <summary>
    /// User-facing label rendered above the passphrase box.
    /// </summary>
    public string PassphraseLabel => Resources.KeyRecovery_UltraSafeMax_PassphraseLabel;

    /// <summary>
    /// User-facing hint rendered below the passphrase box.
    /// </summary>
    public string SupportHint => Resources.KeyRecovery_UltraSafeMax_SupportHint;

    /// <summary>
    /// Plaintext passphrase the user types.
    /// </summary>
    public string? PassPhrase
    {
        get => _passPhrase;
        set
        {
            // Equal values raise no notifications, which avoids redundant binding updates on every
            // PasswordChanged event.
            if (_passPhrase == value)
            {
                return;
            }

            _passPhrase = value;
            OnPropertyChanged(nameof(PassPhrase));
            // CanConfirm depends on PassPhrase, so the Confirm button must be told to re-evaluate.
            OnPropertyChanged(nameof(CanConfirm));
        }
    }

    /// <summary>
    /// Last error message rendered under the passphrase box. Null when
    /// there is nothing to display.
    /// </summary>
    public string? ErrorMessage
    {
        get => _errorMessage;
        private set
        {
            if (_errorMessage == value)
            {
                return;
            }

            _errorMessage = value;
            OnPropertyChanged(nameof(ErrorMessage));
            // HasError is derived from ErrorMessage and drives the error text's visibility.
            OnPropertyChanged(nameof(HasError));
        }
    }

    /// <summary>
    /// True when <see cref="ErrorMessage"/> is non-empty.
    /// </summary>
    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    /// <summary>
    /// True while verification is in flight.
    /// </summary>
    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            if (_isBusy == value)
            {
                return;
            }

            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
            // Confirm is disabled while busy, so the button state must refresh when this flips.
            OnPropertyChanged(nameof(CanConfirm));
        }
    }

    /// <summary>
    /// True when the user can press Confirm.
    /// </summary>
    public bool CanConfirm => !IsBusy && !string.IsNullOrWhiteSpace(PassPhrase);

    /// <summary>
    /// Encrypts the entered passphrase, asks the caller's callback to
    /// verify it, and returns the encrypted secret on success. On failure
    /// the error is captured in <see cref="ErrorMessage"/> and the method
    /// returns null.
    /// </summary>
    /// <param name="ct">Cancellation token for the verification.</param>
    public async Task<string?> TryConfirmAsync(CancellationToken ct)
    {
        // This repeats the button's guard, so a whitespace-only passphrase or a second call while
        // busy returns null without calling either callback.
        if (!CanConfirm)
        {
            return null;
        }

        // A stale error is cleared before a new attempt, so only this attempt's failure is shown.
        ErrorMessage = null;
        IsBusy = true;

        try
        {
            // PassPhrase is non-blank here, because CanConfirm was checked above. A throw from
            // protection is caught below like a verification failure.
            string encrypted = _protectSecret(PassPhrase!);
            // The verify callback signals failure only by throwing. Normal completion means the
            // encrypted value is accepted.
            await _verifySecret(encrypted, ct);
            return encrypted;
        }
        catch (Exception ex)
        {
            // Any exception message, including cancellation, is shown to the user as is.
            ErrorMessage = ex.Message;
            return null;
        }
        finally
        {
            // Runs on success and failure alike, so the box and Confirm button are re-enabled in
            // every case.
            IsBusy = false;
        }
    }
}

using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PresentationLibW.Properties;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Captures the "convenient" passphrase the operator chooses during Ultra Safe Prime
    /// enrollment. Validation is intentionally minimal: a primary that meets the
    /// minimum-length requirement and a confirm field that matches it exactly.
    /// </summary>
    public sealed class PrimeConvenientPassphraseViewModel : NotificationObject
    {
        /// <summary>Default minimum length applied when no custom value is supplied.</summary>
        public const int DefaultMinPassphraseLength = 8;

        private readonly Action<string> _onConfirm;
        private readonly int _minPassphraseLength;

        private ICommand _confirmCommand;

        /// <summary>
        /// Both fields are never null. The setters map null to empty, so Length checks never throw.
        /// </summary>
        private string _passphrase = string.Empty;
        private string _passphraseConfirm = string.Empty;

        public PrimeConvenientPassphraseViewModel(
            Action<string> onConfirm,
            int minPassphraseLength = DefaultMinPassphraseLength)
        {
            if (onConfirm == null)
            {
                throw new ArgumentNullException(nameof(onConfirm));
            }

            // A minimum below 1 would let an empty passphrase with an empty confirm pass IsValid.
            if (minPassphraseLength < 1)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(minPassphraseLength),
                    "Minimum passphrase length must be at least 1 character.");
            }

            _onConfirm = onConfirm;
            _minPassphraseLength = minPassphraseLength;
        }

        /// <summary>
        /// Exposes the minimum length the validator enforces so the view can render the
        /// matching copy ("at least N characters") without re-deriving the constant.
        /// </summary>
        public int MinPassphraseLength => _minPassphraseLength;

        /// <summary>The operator's chosen passphrase text. Bound to the primary input.</summary>
        public string Passphrase
        {
            get => _passphrase;
            set
            {
                var normalized = value ?? string.Empty;
                if (_passphrase == normalized)
                {
                    return;
                }

                _passphrase = normalized;
                OnPropertyChanged(nameof(Passphrase));
                // Every derived property reads both fields, so all are re-raised on each change.
                // Leaving one out leaves its binding stale.
                OnPropertyChanged(nameof(IsValid));
                OnPropertyChanged(nameof(ValidationFailure));
                OnPropertyChanged(nameof(ValidationMessage));
                // The command refresh below reaches only a command already created. Before
                // ConfirmCommand is first read there is nothing to notify.
                OnPropertyChanged(nameof(HasValidationMessage));
                (_confirmCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>The operator's re-typed passphrase. Bound to the confirm input.</summary>
        public string PassphraseConfirm
        {
            get => _passphraseConfirm;
            set
            {
                var normalized = value ?? string.Empty;
                if (_passphraseConfirm == normalized)
                {
                    return;
                }

                _passphraseConfirm = normalized;
                // Same notification set as the Passphrase setter; the two must stay in step.
                OnPropertyChanged(nameof(PassphraseConfirm));
                OnPropertyChanged(nameof(IsValid));
                OnPropertyChanged(nameof(ValidationFailure));
                OnPropertyChanged(nameof(ValidationMessage));
                OnPropertyChanged(nameof(HasValidationMessage));
                (_confirmCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// True when the passphrase meets the minimum-length requirement and the confirm field
        /// matches it exactly. Empty fields read as invalid.
        /// </summary>
        public bool IsValid => _passphrase.Length >= _minPassphraseLength
                              && string.Equals(_passphrase, _passphraseConfirm, StringComparison.Ordinal);

        /// <summary>
        /// Which validation rule currently blocks <see cref="IsValid"/>. Returns
        /// <see cref="PassphraseValidationFailure.None"/> when the form is either valid or empty
        /// (the latter still reads as invalid but with no message to show).
        /// </summary>
        public PassphraseValidationFailure ValidationFailure
        {
            get
            {
                // An untouched form shows no message even though IsValid is false, so the view
                // does not open with an error.
                if (_passphrase.Length == 0 && _passphraseConfirm.Length == 0)
                {
                    return PassphraseValidationFailure.None;
                }

                // Length is checked before equality. With a minimum of 8, "abc" against "abd"
                // reports TooShort, not Mismatch. A filled confirm with an empty passphrase also
                // reads TooShort.
                if (_passphrase.Length < _minPassphraseLength)
                {
                    return PassphraseValidationFailure.TooShort;
                }

                // Ordinal and untrimmed, so "Secret123 " and "Secret123" count as a mismatch.
                if (!string.Equals(_passphrase, _passphraseConfirm, StringComparison.Ordinal))
                {
                    return PassphraseValidationFailure.Mismatch;
                }

                return PassphraseValidationFailure.None;
            }
        }

        /// <summary>
        /// Localized copy of the active <see cref="ValidationFailure"/>. Empty string when no
        /// failure should be shown (or the form is valid).
        /// </summary>
        public string ValidationMessage
        {
            get
            {
                switch (ValidationFailure)
                {
                    case PassphraseValidationFailure.TooShort:
                        // The minimum length is the only format argument.
                        return string.Format(
                            Resources.AccountTypeSelection_UltraSafePrime_Passphrase_TooShort,
                            _minPassphraseLength);

                    case PassphraseValidationFailure.Mismatch:
                        return Resources.AccountTypeSelection_UltraSafePrime_Passphrase_Mismatch;

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>True iff <see cref="ValidationMessage"/> is non-empty. Bind to Visibility.</summary>
        public bool HasValidationMessage => !string.IsNullOrEmpty(ValidationMessage);

        /// <summary>
        /// Localized copy describing the static requirement ("at least N characters"); distinct
        /// from <see cref="ValidationMessage"/>, which only surfaces when the input fails.
        /// </summary>
        public string RequirementHint => string.Format(
            Resources.AccountTypeSelection_UltraSafePrime_Passphrase_RequirementHint,
            _minPassphraseLength);

        /// <summary>
        /// Hands the operator's passphrase off to the host once validation passes. Disabled
        /// while <see cref="IsValid"/> stays false.
        /// </summary>
        public ICommand ConfirmCommand => _confirmCommand ?? (_confirmCommand = new DelegateCommand(
            executeMethod: () => _onConfirm(_passphrase),
            canExecuteMethod: () => IsValid));
    }
}

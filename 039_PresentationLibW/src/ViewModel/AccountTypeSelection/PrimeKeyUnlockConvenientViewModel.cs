using System.Threading.Tasks;
using System.Windows.Input;
using VALSAFEN.Client.Core.Secure.Container;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Endpoint passphrase unlock for a ConvenientPassphrase endpoint.
    /// 
    /// The typed passphrase unwraps the endpoint's stored wrapped private key;
    /// none of this is the account login password.
    /// </summary>
    public sealed class PrimeKeyUnlockConvenientViewModel : NotificationObject
    {
        private readonly System.Action<byte[]> _onConfirm;
        private readonly string _wrappedPrivateKey;
        /// <summary>
        /// Assigned only on a successful unwrap and never cleared by this class. The caller owns
        /// zeroing it.
        /// </summary>
        private byte[] _unlockedKekPriv;
        private KeyUnlockStatus _status = KeyUnlockStatus.Empty;
        private bool _isBusy;

        private ICommand _confirmCommand;

        // Never null so the confirm predicate can read its length.
        private string _passphrase = string.Empty;

        /// <summary>
        /// <param name="wrappedPrivateKey">The wrapped private key stored for this endpoint.</param>
        /// <param name="onConfirm">
        /// Callback invoked when the typed passphrase successfully unwraps the
        /// private key — the unlocked KEK priv bytes are passed as the sole argument.
        /// </param>
        /// </summary>
        public PrimeKeyUnlockConvenientViewModel(string wrappedPrivateKey, System.Action<byte[]> onConfirm)
        {
            _wrappedPrivateKey = wrappedPrivateKey ?? throw new System.ArgumentNullException(nameof(wrappedPrivateKey));
            _onConfirm = onConfirm ?? throw new System.ArgumentNullException(nameof(onConfirm));
        }

        /// <summary>The user's Convenient passphrase field. Read by the <c>PassphraseBox</c> binding.</summary>
        public string Passphrase
        {
            get => _passphrase;
            set
            {
                var normalized = value ?? string.Empty;
                if (_passphrase == normalized) return;
                _passphrase = normalized;
                OnPropertyChanged(nameof(Passphrase));
                // Reset a stale error banner as soon as the user starts editing again — the
                // status reads "the passphrase they just attempted was wrong", which no
                // longer reflects the current field state once they've begun typing.
                if (_status != KeyUnlockStatus.Empty) SetStatus(KeyUnlockStatus.Empty);
                (_confirmCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Latest unlock status. Drives <c>IsEmpty</c> / <c>IsWrongPassphrase</c> / <c>IsUnlocked</c>.</summary>
        public KeyUnlockStatus Status => _status;

        /// <inheritdoc cref="KeyUnlockStatus.Empty"/>
        public bool IsEmpty => _status == KeyUnlockStatus.Empty;
        /// <inheritdoc cref="KeyUnlockStatus.WrongPassphrase"/>
        public bool IsWrongPassphrase => _status == KeyUnlockStatus.WrongPassphrase;
        /// <inheritdoc cref="KeyUnlockStatus.Unlocked"/>
        public bool IsUnlocked => _status == KeyUnlockStatus.Unlocked;

        /// <summary>The unlocked KEK priv bytes, populated on success. The caller is responsible for zeroing.</summary>
        public byte[] UnlockedKekPriv => _unlockedKekPriv;

        /// <summary>
        /// True while the unwrap is running on a thread-pool task. Disables the
        /// confirm command so the user can't start a second attempt while the
        /// async call is in flight.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                (_confirmCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Unwraps with <c>EnvelopeKeyMaterial.UnwrapForConvenient</c> and transitions to
        /// <see cref="KeyUnlockStatus.Unlocked"/> on success or
        /// <see cref="KeyUnlockStatus.WrongPassphrase"/> on a CryptographicException /
        /// FormatException. The unwrap runs on a thread-pool task so the UI thread
        /// doesn't block.
        /// </summary>
        public ICommand ConfirmCommand =>
            _confirmCommand ?? (_confirmCommand = new DelegateCommand(
                async () => { await TryUnlockAsync(); },
                () => !_isBusy && _passphrase.Length > 0));

        /// <summary>
        /// Performs the unwrap + status transition. Extracted from the command handler
        /// so it can be awaited directly.
        /// </summary>
        public async Task TryUnlockAsync()
        {
            // The passphrase and wrapped key are captured before the thread-pool hop, so later
            // typing cannot change what this attempt unwraps.
            var pass = _passphrase;
            var wrapped = _wrappedPrivateKey;
            IsBusy = true;
            try
            {
                byte[] unlocked;
                try
                {
                    // The await resumes on the captured context, so the SetStatus and property
                    // notifications below run on the UI thread.
                    unlocked = await Task.Run(() => EnvelopeKeyMaterial.UnwrapForConvenient(wrapped, pass));
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // No log or detail is kept. A wrong passphrase and a corrupted wrapped key
                    // look the same to the user.
                    SetStatus(KeyUnlockStatus.WrongPassphrase);
                    return;
                }
                catch (System.FormatException)
                {
                    // Defensive — a corrupted store could deliver malformed Base64 fields.
                    // Surface as a wrong-passphrase rather than crashing the wizard.
                    SetStatus(KeyUnlockStatus.WrongPassphrase);
                    return;
                }

                _unlockedKekPriv = unlocked;
                SetStatus(KeyUnlockStatus.Unlocked);
                // The same array is stored in _unlockedKekPriv and passed to the callback. Zeroing
                // either one zeroes both.
                _onConfirm(unlocked);
            }
            finally
            {
                // Runs on every path, including the early returns, so the command is always
                // re-enabled after an attempt.
                IsBusy = false;
            }
        }

        /// <summary>
        /// The equality guard skips notifications when the status is unchanged, for example a
        /// second wrong attempt in a row.
        /// </summary>
        private void SetStatus(KeyUnlockStatus next)
        {
            if (_status == next) return;
            _status = next;
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(IsEmpty));
            OnPropertyChanged(nameof(IsWrongPassphrase));
            OnPropertyChanged(nameof(IsUnlocked));
        }
    }
}

using System;
using System.Windows.Input;
using VALSAFEN.Client.Core.Secure.Container;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Key Entry step of the endpoint key setup wizard. The user picks one of three tabs to
    /// supply the recovery key:
    /// <list type="bullet">
    ///   <item><description><b>Recovery Code</b> — 24-word BIP-39 mnemonic entered through
    ///     <see cref="PhraseInput"/>.</description></item>
    ///   <item><description><b>Key File</b> — a key file whose text is handed to
    ///     <see cref="ApplyKeyFile"/>.</description></item>
    ///   <item><description><b>Paste</b> — raw <see cref="CandidateInput"/> in any format the
    ///     recovery key parser accepts.</description></item>
    /// </list>
    /// Each tab feeds <c>Revalidate</c>, which parses the input with
    /// <see cref="PrimeRecoveryKeyParser.TryParse"/>. The Confirm button stays disabled until the
    /// wizard hands over the sealed escrow blob through <see cref="SetSealedEscrow"/>;
    /// <c>TryConfirm</c> validates the key against it and, on a match, invokes the confirm callback.
    /// <see cref="ConvenientPassphrase"/> carries the user's optional local passphrase, set inline
    /// through the "Remember me on this device" toggle and modal.
    /// </summary>
    public sealed class PrimeKeySetupKeyEntryViewModel : NotificationObject
    {
        /// <summary>
        /// Receives the validated key bytes by reference, not a copy, so a later Revalidate that
        /// zeroes _validatedPrivateKey also zeroes the array the wizard was given.
        /// </summary>
        private readonly Action<byte[], PrimeEscrowEnvelope> _onConfirm;
        private readonly IRecoveryPhraseGenerator _phraseGenerator;

        // Escrow blob handed over by the wizard; null = fetch still in flight.
        private string _sealedEscrowBase64;
        private string _escrowError;

        private string _candidateInput;
        private byte[] _validatedPrivateKey;
        private PrimeEscrowEnvelope _unsealedEnvelope;
        private RecoveryKeyEntryStatus _status = RecoveryKeyEntryStatus.Empty;

        private ICommand _confirmCommand;
        private ICommand _openRememberMeCommand;
        private ICommand _confirmRememberMeCommand;
        private ICommand _cancelRememberMeCommand;

        // Remember-me: optional local passphrase gathered inline via a modal subview.
        // The wizard reads the passphrase from this step when the key is confirmed.
        private bool _isRememberMeOpen;
        private bool _isRememberMeConfigured;
        private string _rememberMePassphrase = string.Empty;
        private string _rememberMePassphraseConfirm = string.Empty;
        private string _convenientPassphrase;

        // The BIP-39 word input supplies the candidate while the mnemonic tab is active;
        // see ActiveCandidate.
        private readonly Bip39PhraseInputViewModel _phraseInput;
        private bool _isMnemonicTabSelected;
        private bool _isFileTabSelected;

        // File tab status text.
        private string _keyFileInfo;
        private string _keyFileError;

        public PrimeKeySetupKeyEntryViewModel(
            IRecoveryPhraseGenerator phraseGenerator,
            Action<byte[], PrimeEscrowEnvelope> onConfirm)
        {
            _phraseGenerator = phraseGenerator ?? throw new ArgumentNullException(nameof(phraseGenerator));
            _onConfirm = onConfirm ?? throw new ArgumentNullException(nameof(onConfirm));
            _phraseInput = new Bip39PhraseInputViewModel(_ =>
            {
                // A typed phrase is only the live input when the mnemonic tab is active;
                // edits on another tab must not overwrite the file/paste candidate.
                if (_isMnemonicTabSelected) Revalidate();
            });
        }

        /// <summary>The shared BIP-39 word input (joined phrase feeds the parse).</summary>
        public Bip39PhraseInputViewModel PhraseInput => _phraseInput;

        /// <summary>True while the Recovery Code tab is active.</summary>
        public bool IsMnemonicTabSelected
        {
            get { return _isMnemonicTabSelected; }
            set
            {
                if (_isMnemonicTabSelected == value) return;
                _isMnemonicTabSelected = value;
                OnPropertyChanged(nameof(IsMnemonicTabSelected));
                // Switching tabs changes which input ActiveCandidate reads, so the status must be
                // recomputed for the newly active input.
                Revalidate();
            }
        }

        /// <summary>True while the Key File tab is active.</summary>
        public bool IsFileTabSelected
        {
            get { return _isFileTabSelected; }
            set
            {
                if (_isFileTabSelected == value) return;
                _isFileTabSelected = value;
                // No Revalidate here. Only the mnemonic flag decides which input is active, and
                // this flag only changes how a mismatch is reported in TryConfirm.
                OnPropertyChanged(nameof(IsFileTabSelected));
            }
        }

        /// <summary>The File tab status text shown when the file is accepted; null otherwise.</summary>
        public string KeyFileInfo
        {
            get { return _keyFileInfo; }
            private set
            {
                if (_keyFileInfo == value) return;
                _keyFileInfo = value;
                OnPropertyChanged(nameof(KeyFileInfo));
                OnPropertyChanged(nameof(HasKeyFileInfo));
            }
        }

        /// <summary>Gates the File tab's info panel. True if the file was accepted.</summary>
        public bool HasKeyFileInfo => !string.IsNullOrEmpty(_keyFileInfo);

        /// <summary>The File tab error text: invalid file format or a key that does not match the account.</summary>
        public string KeyFileError
        {
            get { return _keyFileError; }
            private set
            {
                if (_keyFileError == value) return;
                _keyFileError = value;
                OnPropertyChanged(nameof(KeyFileError));
                OnPropertyChanged(nameof(HasKeyFileError));
            }
        }

        /// <summary>Gates the File tab's error panel.</summary>
        public bool HasKeyFileError => !string.IsNullOrEmpty(_keyFileError);

        /// <summary>
        /// Apply a key file's text (from browse or drop). The file is parsed to a candidate
        /// and routed through the existing validation pipeline; an unreadable file or one
        /// whose key does not parse shows the invalid-format message.
        /// </summary>
        public void ApplyKeyFile(string fileText)
        {
            KeyFileInfo = null;
            KeyFileError = null;
            if (!PrimeKeyFileEnvelope.TryParse(fileText, out var verifiableInput))
            {
                KeyFileError = PresentationLibW.Properties.Resources.PrimeKeySetup_KeyEntry_File_Error_InvalidFormat;
                // Clearing the candidate re-runs validation as Empty, so a previously accepted key
                // cannot stay confirmable behind the error.
                CandidateInput = null;
                return;
            }

            CandidateInput = verifiableInput;
            // The CandidateInput setter only calls Revalidate when the mnemonic tab is inactive.
            // If it is active, _status still reflects the typed phrase and this branch judges the
            // wrong input.
            if (_status == RecoveryKeyEntryStatus.Parseable)
            {
                // Confirms to the user that the file was accepted before moving on.
                KeyFileInfo = PresentationLibW.Properties.Resources.PrimeKeySetup_KeyEntry_File_Info_FileAccepted;
            }
            else
            {
                KeyFileError = PresentationLibW.Properties.Resources.PrimeKeySetup_KeyEntry_File_Error_InvalidFormat;
                // Drops the unparseable file text so Status returns to Empty while the error panel
                // explains why.
                CandidateInput = null;
            }
        }

        /// <summary>The input driving validation: the joined BIP-39 phrase on the mnemonic tab, otherwise the raw candidate (paste / key file).</summary>
        private string ActiveCandidate => _isMnemonicTabSelected ? _phraseInput.JoinedPhrase : _candidateInput;

        /// <summary>
        /// True once the sealed escrow blob has been successfully fetched.
        /// </summary>
        public bool IsEscrowLoaded => !string.IsNullOrEmpty(_sealedEscrowBase64);

        /// <summary>
        /// True while the escrow blob is still being fetched. Drives the
        /// Connecting-to-recovery-service indicator on the Key Entry panel.
        /// </summary>
        public bool IsConnecting => !IsEscrowLoaded;

        /// <summary>
        /// Non-null when the most recent escrow fetch attempt failed
        /// (network error, 5xx, etc.) and will be retried. Null
        /// while a fetch is still in flight or after a successful load.
        /// </summary>
        public string EscrowError
        {
            get { return _escrowError; }
            private set
            {
                if (_escrowError == value) return;
                _escrowError = value;
                OnPropertyChanged(nameof(EscrowError));
                OnPropertyChanged(nameof(HasEscrowError));
            }
        }

        /// <inheritdoc cref="EscrowError"/>
        public bool HasEscrowError => !string.IsNullOrEmpty(_escrowError);

        private string _blockingMessage;

        /// <summary>
        /// Non-null when the wizard cannot proceed. Terminal — set by the wizard
        /// when it detects a state the user can't fix without external action
        /// (for example, a multi-entry escrow that this build doesn't support yet).
        /// Distinct from <see cref="EscrowError"/>, which is for transient fetch retries.
        /// </summary>
        public string BlockingMessage
        {
            get { return _blockingMessage; }
            private set
            {
                if (_blockingMessage == value) return;
                _blockingMessage = value;
                OnPropertyChanged(nameof(BlockingMessage));
                OnPropertyChanged(nameof(HasBlockingMessage));
            }
        }

        /// <inheritdoc cref="BlockingMessage"/>
        public bool HasBlockingMessage => !string.IsNullOrEmpty(_blockingMessage);

        /// <summary>
        /// Stamps a terminal, non-recoverable blocking message onto the step.
        /// Used by the wizard when the account is in a state that requires
        /// external action to proceed (e.g., a multi-entry escrow that the
        /// current build doesn't support).
        /// </summary>
        public void SetBlockingMessage(string message)
        {
            BlockingMessage = message ?? throw new ArgumentNullException(nameof(message));
        }

        /// <summary>
        /// Called by the wizard when the escrow blob arrives.
        /// Stamps the sealed blob so <see cref="TryConfirm"/> can
        /// validate the recovery key, and triggers re-evaluation of
        /// <see cref="IsConfirmable"/>.
        /// </summary>
        public void SetSealedEscrow(string sealedEscrowBase64)
        {
            // A null blob would read as "still fetching", so it is rejected rather than silently
            // leaving the step in Connecting.
            _sealedEscrowBase64 = sealedEscrowBase64 ?? throw new ArgumentNullException(nameof(sealedEscrowBase64));
            EscrowError = null;
            OnPropertyChanged(nameof(IsEscrowLoaded));
            OnPropertyChanged(nameof(IsConnecting));
            OnPropertyChanged(nameof(IsConfirmable));
            (_confirmCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            // Revalidate runs after the blob is stored so that a key parsed before the fetch
            // finished becomes confirmable straight away.
            Revalidate();
        }

        /// <summary>
        /// Called by the wizard when an escrow fetch attempt fails.
        /// The retry loop continues; this surfaces the most recent
        /// error message for diagnostics.
        /// </summary>
        public void SetEscrowError(string message)
        {
            EscrowError = message ?? throw new ArgumentNullException(nameof(message));
        }

        /// <summary>
        /// Raw user input from the paste tab or a key file. Parsed through
        /// <see cref="PrimeRecoveryKeyParser.TryParse"/> when it is the active input.
        /// </summary>
        public string CandidateInput
        {
            get { return _candidateInput; }
            set
            {
                if (_candidateInput == value) return;
                _candidateInput = value;
                OnPropertyChanged(nameof(CandidateInput));
                // CandidateInput drives validation only when the mnemonic tab is not the
                // active input; otherwise the joined phrase would be overridden.
                if (!_isMnemonicTabSelected) Revalidate();
            }
        }

        /// <summary>Current input status, derived from the active input via the parser.</summary>
        public RecoveryKeyEntryStatus Status
        {
            get { return _status; }
            private set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(IsEmpty));
                OnPropertyChanged(nameof(IsUnparseable));
                OnPropertyChanged(nameof(IsParseable));
                OnPropertyChanged(nameof(IsDoesNotMatch));
                OnPropertyChanged(nameof(IsMatched));
                OnPropertyChanged(nameof(IsConfirmable));
                (_confirmCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <inheritdoc cref="RecoveryKeyEntryStatus.Empty"/>
        public bool IsEmpty => _status == RecoveryKeyEntryStatus.Empty;
        /// <inheritdoc cref="RecoveryKeyEntryStatus.Unparseable"/>
        public bool IsUnparseable => _status == RecoveryKeyEntryStatus.Unparseable;
        /// <inheritdoc cref="RecoveryKeyEntryStatus.Parseable"/>
        public bool IsParseable => _status == RecoveryKeyEntryStatus.Parseable;
        /// <inheritdoc cref="RecoveryKeyEntryStatus.DoesNotMatchAccount"/>
        public bool IsDoesNotMatch => _status == RecoveryKeyEntryStatus.DoesNotMatchAccount;
        /// <inheritdoc cref="RecoveryKeyEntryStatus.Matched"/>
        public bool IsMatched => _status == RecoveryKeyEntryStatus.Matched;
        /// <summary>
        /// True when the user can attempt to confirm the entered key: the input parses
        /// (or previously did not match the account) and the escrow blob is loaded.
        /// </summary>
        /// <remarks>
        /// Without the blob there's no way to validate the supplied key
        /// against the account.
        /// </remarks>
        public bool IsConfirmable => (IsParseable || IsDoesNotMatch) && IsEscrowLoaded;

        /// <summary>
        /// The unsealed escrow envelope when
        /// <see cref="Status"/> is <see cref="RecoveryKeyEntryStatus.Matched"/>;
        /// null otherwise.
        /// </summary>
        public PrimeEscrowEnvelope UnsealedEnvelope => _unsealedEnvelope;

        /// <summary>
        /// Validates the candidate against the account's escrow blob and, on a match,
        /// hands the key and envelope to the wizard.
        /// Disabled when the candidate is empty, unparseable, or the escrow hasn't
        /// been loaded yet — see <see cref="IsConfirmable"/>.
        /// </summary>
        public ICommand ConfirmCommand =>
            _confirmCommand ?? (_confirmCommand = new DelegateCommand(TryConfirm, () => IsConfirmable));

        private void Revalidate()
        {
            // Any input or tab change drops the previous result first, so a stale key or envelope
            // never outlives the input that produced it.
            _unsealedEnvelope = null;
            if (_validatedPrivateKey != null)
            {
                // The old key array is wiped before the reference is dropped. The wizard's
                // callback holds the same array, so a later edit also clears the wizard's copy.
                Array.Clear(_validatedPrivateKey, 0, _validatedPrivateKey.Length);
                _validatedPrivateKey = null;
            }

            var input = ActiveCandidate;
            // Whitespace-only input counts as Empty, not Unparseable, so no parse error shows for
            // blank input.
            if (string.IsNullOrWhiteSpace(input))
            {
                Status = RecoveryKeyEntryStatus.Empty;
                return;
            }

            // This only checks that the input parses. Matching against the account happens in
            // TryConfirm once the escrow blob is present.
            if (!PrimeRecoveryKeyParser.TryParse(input, _phraseGenerator, out var validated))
            {
                Status = RecoveryKeyEntryStatus.Unparseable;
                return;
            }

            _validatedPrivateKey = validated;
            Status = RecoveryKeyEntryStatus.Parseable;
        }

        private void TryConfirm()
        {
            // Guards a command invocation that bypasses CanExecute, for example a stale binding
            // firing after a reset.
            if (_validatedPrivateKey == null) return;
            if (string.IsNullOrEmpty(_sealedEscrowBase64)) return;

            var envelope = PrimeRecoveryKeyValidator.TryValidate(_validatedPrivateKey, _sealedEscrowBase64);
            if (envelope is null)
            {
                // On the File tab the key file belongs to something else — say so plainly
                // and drop the input. Mnemonic / paste keep their generic does-not-match
                // status (the user can retype without losing context).
                if (_isFileTabSelected)
                {
                    KeyFileInfo = null;
                    KeyFileError = PresentationLibW.Properties.Resources.PrimeKeySetup_KeyEntry_File_Error_DoesNotMatch;
                    CandidateInput = null;
                    return;
                }
                // Setting Status raises CanExecuteChanged. DoesNotMatch still satisfies
                // IsConfirmable, so the button stays enabled.
                Status = RecoveryKeyEntryStatus.DoesNotMatchAccount;
                return;
            }

            _unsealedEnvelope = envelope;
            // Status is set to Matched before the callback, so the step already reads as matched
            // if the callback moves the wizard on.
            Status = RecoveryKeyEntryStatus.Matched;
            // Ownership of the key array passes to the wizard here, but this step keeps the same
            // reference and may still clear it on the next Revalidate.
            _onConfirm(_validatedPrivateKey, _unsealedEnvelope);
        }

        #region Remember-me
        // The remember-me toggle, modal and passphrase pair all live inside this step.

        /// <summary>True while the remember-me modal is open.</summary>
        public bool IsRememberMeOpen
        {
            get { return _isRememberMeOpen; }
            private set
            {
                if (_isRememberMeOpen == value) return;
                _isRememberMeOpen = value;
                OnPropertyChanged(nameof(IsRememberMeOpen));
            }
        }

        /// <summary>
        /// True once the user has set a remember-me passphrase via the modal
        /// (persists independently of the modal's open state).
        /// <see cref="IsRememberMeChecked"/> reads this — the toggle
        /// reflects "is a passphrase set", not modal open/close.
        /// </summary>
        public bool IsRememberMeConfigured
        {
            get { return _isRememberMeConfigured; }
            private set
            {
                if (_isRememberMeConfigured == value) return;
                _isRememberMeConfigured = value;
                OnPropertyChanged(nameof(IsRememberMeConfigured));
                OnPropertyChanged(nameof(IsRememberMeChecked));
            }
        }

        /// <summary>
        /// Two-way binding target for the remember-me toggle. <see langword="true"/> iff
        /// <see cref="IsRememberMeConfigured"/> is true.
        /// </summary>
        /// <remarks>
        /// <para>The toggle's value mirrors <i>configured state</i>, never modal open/close, and turning it
        /// off wipes the stored passphrase.</para>
        /// <para><b>ON attempt:</b> setting this to true opens the modal (<c>IsRememberMeOpen</c> = true) and
        /// the toggle snaps back off — the passphrase modal is the only path that makes Remember-me real.
        /// Confirming the passphrase is how it comes on.</para>
        /// <para>The <see cref="ConfirmRememberMeCommand"/> / <see cref="CancelRememberMeCommand"/> handlers
        /// bypass this setter.</para>
        /// </remarks>
        public bool IsRememberMeChecked
        {
            get { return _isRememberMeConfigured; }
            set
            {
                // The ON branch never sets IsRememberMeConfigured. Only ConfirmRememberMeCommand
                // can do that, which keeps the toggle tied to an actual passphrase.
                if (value && !_isRememberMeConfigured)
                {
                    // Turning ON: open the passphrase modal and leave the toggle snapped off.
                    RememberMePassphrase = string.Empty;
                    RememberMePassphraseConfirm = string.Empty;
                    IsRememberMeOpen = true;
                    // Re-raised even though the value is unchanged, so a two-way bound toggle that
                    // the user flipped on re-reads false.
                    OnPropertyChanged(nameof(IsRememberMeChecked));
                    return;
                }
                // A true-to-true or false-to-false write matches neither branch and does nothing.
                if (!value && _isRememberMeConfigured)
                {
                    // Turning OFF: wipe the stored passphrase.
                    _convenientPassphrase = null;
                    // The setter raises IsRememberMeChecked, so the toggle follows this change.
                    IsRememberMeConfigured = false;
                    OnPropertyChanged(nameof(ConvenientPassphrase));
                }
            }
        }

        /// <summary>New-passphrase field of the remember-me modal (first of the pair).</summary>
        public string RememberMePassphrase
        {
            get { return _rememberMePassphrase; }
            set
            {
                var normalized = value ?? string.Empty;
                if (_rememberMePassphrase == normalized) return;
                _rememberMePassphrase = normalized;
                OnPropertyChanged(nameof(RememberMePassphrase));
                (_confirmRememberMeCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Confirm-passphrase field of the remember-me modal (second of the pair).</summary>
        public string RememberMePassphraseConfirm
        {
            get { return _rememberMePassphraseConfirm; }
            set
            {
                var normalized = value ?? string.Empty;
                if (_rememberMePassphraseConfirm == normalized) return;
                _rememberMePassphraseConfirm = normalized;
                OnPropertyChanged(nameof(RememberMePassphraseConfirm));
                (_confirmRememberMeCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The convenient passphrase, set inline via the remember-me modal.
        /// Read by the wizard when the key is confirmed; null while
        /// <see cref="IsRememberMeConfigured"/> is false.
        /// </summary>
        public string ConvenientPassphrase => _convenientPassphrase;

        /// <summary>
        /// Opens the remember-me modal. Disabled while a passphrase is currently set, so the
        /// user must clear it before setting a new one.
        /// </summary>
        public ICommand OpenRememberMeCommand =>
            _openRememberMeCommand ?? (_openRememberMeCommand = new DelegateCommand(
                () =>
                {
                    RememberMePassphrase = string.Empty;
                    RememberMePassphraseConfirm = string.Empty;
                    IsRememberMeOpen = true;
                },
                () => !IsRememberMeConfigured));

        /// <summary>Commits the typed passphrase, closes the modal, and marks the option on.</summary>
        public ICommand ConfirmRememberMeCommand =>
            _confirmRememberMeCommand ?? (_confirmRememberMeCommand = new DelegateCommand(
                () =>
                {
                    // This copies only the first field. The CanExecute predicate guarantees both
                    // fields are equal and non-empty, so an empty passphrase can never be
                    // committed.
                    _convenientPassphrase = _rememberMePassphrase;
                    OnPropertyChanged(nameof(ConvenientPassphrase));
                    // Raising this also flips the toggle on and makes OpenRememberMeCommand's
                    // predicate false. Its CanExecuteChanged is not raised here.
                    IsRememberMeConfigured = true;
                    IsRememberMeOpen = false;
                },
                () => _rememberMePassphrase.Length > 0
                      && _rememberMePassphrase == _rememberMePassphraseConfirm));

        /// <summary>Closes the modal without setting a passphrase. The option stays as it was.</summary>
        public ICommand CancelRememberMeCommand =>
            _cancelRememberMeCommand ?? (_cancelRememberMeCommand = new DelegateCommand(
                () =>
                {
                    // Both fields are cleared so typed passphrase text does not linger in the view
                    // model after the modal closes.
                    RememberMePassphrase = string.Empty;
                    RememberMePassphraseConfirm = string.Empty;
                    IsRememberMeOpen = false;
                    // Re-publish the toggle state so a toggle the user clicked on snaps back
                    // to the configured state.
                    OnPropertyChanged(nameof(IsRememberMeChecked));
                }));
        #endregion
    }
}

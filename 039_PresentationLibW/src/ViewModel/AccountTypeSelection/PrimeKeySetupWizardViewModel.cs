using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using VALSAFEN.Client.Core.Secure.Container;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Orchestrates the new-account Endpoint Key Setup wizard.
    /// 
    /// The wizard opens on <see cref="PrimeKeySetupStep.KeyEntry"/> immediately; the
    /// sealed escrow blob is fetched in the background with a backoff retry loop and
    /// handed to the Key Entry step, whose Connecting indicator surfaces the fetch state
    /// so the user can type their key in parallel.
    /// 
    /// Once the Key Entry step confirms a key that unseals the escrow, the wizard builds a
    /// <see cref="PrimeAccountSetup"/> (with the optional remember-me passphrase), moves
    /// to <see cref="PrimeKeySetupStep.Persisting"/> and hands the setup to the
    /// host-supplied persist callback. On success it raises <see cref="CloseRequested"/>;
    /// on failure it returns to Key Entry with an error message.
    /// 
    /// <see cref="CancelCommand"/> resets the wizard to its intro step and asks the View
    /// to close. <see cref="Dispose"/> additionally cancels the background fetch and the
    /// persist callback.
    /// </summary>
    public sealed class PrimeKeySetupWizardViewModel : NotificationObject, IDisposable
    {
        /// <summary>
        /// This generator is only forwarded to the Key Entry step for phrase parsing.
        /// </summary>
        private readonly IRecoveryPhraseGenerator _phraseGenerator;
        private readonly Func<CancellationToken, Task<string>> _escrowLoader;
        private readonly Func<PrimeAccountSetup, IProgress<string>, CancellationToken, Task> _persistAction;
        private readonly IPrimeKeyDeliverySink _deliverySink;
        private readonly string _accountEmail;

        private PrimeKeySetupKeyEntryViewModel _keyEntryStep;
        private PrimeEndpointModeViewModel _endpointModeStep;
        private PrimeConvenientPassphraseViewModel _passphraseStep;
        private PrimeKeyDeliveryViewModel _keyDeliveryStep;

        // Sensitive intermediates — populated when the Key Entry step confirms a key.
        private string _sealedEscrowBase64;
        private byte[] _validatedPrivateKey;
        private PrimeEscrowEnvelope _unsealedEnvelope;
        private string _convenientPassphrase;

        private string _progressStatus;
        private string _errorMessage;
        private PrimeKeySetupStep _currentStep = PrimeKeySetupStep.KeyEntry;

        // Background fetch — fires at construction; cancelled at Dispose.
        // Failures are retried with backoff.
        private readonly CancellationTokenSource _vmCts = new CancellationTokenSource();
        private Task _escrowTask;
        private ICommand _retryEscrowCommand;
        private ICommand _cancelCommand;

        // 2s → 4s → 8s → 16s → 30s cap keeps a long outage from hammering the
        // server while still recovering quickly from short blips.
        private static readonly TimeSpan[] EscrowRetryDelays =
        {
            TimeSpan.FromSeconds(2),
            TimeSpan.FromSeconds(4),
            TimeSpan.FromSeconds(8),
            TimeSpan.FromSeconds(16),
            TimeSpan.FromSeconds(30),
        };

        /// <summary>
        /// Initializes a new instance of <see cref="PrimeKeySetupWizardViewModel"/>.
        /// </summary>
        /// <param name="phraseGenerator">Used by Key Entry's text input for phrase parsing.</param>
        /// <param name="escrowLoader">Loader for the sealed escrow blob, called by the retry loop.</param>
        /// <param name="persistAction">
        /// The <c>async (setup, progress, ct)</c> callback invoked once a key is confirmed
        /// to persist the account setup.
        /// </param>
        /// <param name="deliverySink">
        /// Optional injection seam for tests. Defaults to
        /// <see cref="DefaultPrimeKeyDeliverySink"/>.
        /// </param>
        /// <param name="accountEmail">
        /// Account identifier; may be null.
        /// </param>
        public PrimeKeySetupWizardViewModel(
            IRecoveryPhraseGenerator phraseGenerator,
            Func<CancellationToken, Task<string>> escrowLoader,
            Func<PrimeAccountSetup, IProgress<string>, CancellationToken, Task> persistAction,
            IPrimeKeyDeliverySink deliverySink = null,
            string accountEmail = null)
        {
            _phraseGenerator = phraseGenerator ?? throw new ArgumentNullException(nameof(phraseGenerator));
            _escrowLoader = escrowLoader ?? throw new ArgumentNullException(nameof(escrowLoader));
            _persistAction = persistAction
                             ?? throw new ArgumentNullException(nameof(persistAction));
            _deliverySink = deliverySink ?? new DefaultPrimeKeyDeliverySink();
            _accountEmail = accountEmail; // May be null — see xmldoc.

            // Open on Key Entry immediately and fire the escrow
            // fetch in the background. The Connecting indicator on the Key
            // Entry panel surfaces the fetch's state so the user can type
            // their key in parallel.
            _keyEntryStep = new PrimeKeySetupKeyEntryViewModel(
                _phraseGenerator,
                onConfirm: OnCandidateConfirmed);
            // Fire-and-forget. The task is stored but never awaited, and the loop reports its own
            // failures through SetEscrowError.
            _escrowTask = LoadEscrowAsync();
        }

        /// <summary>The current wizard step. Drives the View's visibility binding.</summary>
        public PrimeKeySetupStep CurrentStep
        {
            get => _currentStep;
            private set
            {
                if (_currentStep == value) return;
                _currentStep = value;
                OnPropertyChanged(nameof(CurrentStep));
                OnPropertyChanged(nameof(IsIntroStep));
                OnPropertyChanged(nameof(IsEscrowFetchingStep));
                OnPropertyChanged(nameof(IsKeyEntryStep));
                OnPropertyChanged(nameof(IsEndpointModeStep));
                OnPropertyChanged(nameof(IsConvenientPassphraseStep));
                OnPropertyChanged(nameof(IsKeyDeliveryStep));
                OnPropertyChanged(nameof(IsPersistingStep));
                OnPropertyChanged(nameof(IsCompletedStep));
                OnPropertyChanged(nameof(IsNotCompletedStep));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>True when the wizard is on its initial info-page step.</summary>
        public bool IsIntroStep => CurrentStep == PrimeKeySetupStep.Intro;

        /// <summary>True when the wizard is on its escrow-fetching step.</summary>
        public bool IsEscrowFetchingStep => CurrentStep == PrimeKeySetupStep.EscrowFetching;
        /// <summary>True when the wizard is on its input form.</summary>
        public bool IsKeyEntryStep => CurrentStep == PrimeKeySetupStep.KeyEntry;
        /// <summary>True when the wizard is on the endpoint mode selection step.</summary>
        public bool IsEndpointModeStep => CurrentStep == PrimeKeySetupStep.EndpointModeSelection;
        /// <summary>True when the wizard is on the convenient passphrase entry step.</summary>
        public bool IsConvenientPassphraseStep => CurrentStep == PrimeKeySetupStep.ConvenientPassphraseEntry;
        /// <summary>True when the wizard is on the key delivery step.</summary>
        public bool IsKeyDeliveryStep => CurrentStep == PrimeKeySetupStep.KeyDelivery;
        /// <summary>True while the setup is being persisted.</summary>
        public bool IsPersistingStep => CurrentStep == PrimeKeySetupStep.Persisting;
        /// <summary>True when the wizard has completed.</summary>
        public bool IsCompletedStep => CurrentStep == PrimeKeySetupStep.Completed;
        /// <summary>True when the wizard is still running (any step before completion).</summary>
        public bool IsNotCompletedStep => CurrentStep != PrimeKeySetupStep.Completed;
        /// <summary>
        /// True while the setup is being persisted.
        /// </summary>
        public bool IsBusy => CurrentStep == PrimeKeySetupStep.Persisting;

        /// <summary>Key entry subview model.</summary>
        public PrimeKeySetupKeyEntryViewModel KeyEntryStep => _keyEntryStep;

        /// <summary>Endpoint mode subview model.</summary>
        public PrimeEndpointModeViewModel EndpointModeStep => _endpointModeStep;

        /// <summary>Convenient passphrase subview model.</summary>
        public PrimeConvenientPassphraseViewModel PassphraseStep => _passphraseStep;

        /// <summary>Key delivery subview model.</summary>
        public PrimeKeyDeliveryViewModel KeyDeliveryStep => _keyDeliveryStep;

        /// <summary>
        /// Free-text status reported by the persist callback's progress reports.
        /// Empty until the first report arrives.
        /// </summary>
        public string ProgressStatus
        {
            get => _progressStatus;
            private set
            {
                if (_progressStatus == value) return;
                _progressStatus = value;
                OnPropertyChanged(nameof(ProgressStatus));
            }
        }

        /// <summary>Non-null when the last persist attempt failed; cleared on next attempt.</summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                if (_errorMessage == value) return;
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
                OnPropertyChanged(nameof(HasError));
            }
        }

        /// <summary>True when <see cref="ErrorMessage"/> is non-empty.</summary>
        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// Manual retry trigger surfaced by the Key Entry's
        /// <c>EscrowErrorPanel</c>. Starts another fetch loop.
        /// </summary>
        public ICommand RetryEscrowCommand =>
            _retryEscrowCommand ?? (_retryEscrowCommand = new DelegateCommand(() =>
            {
                // The loop exits immediately if the blob is already in hand.
                _escrowTask = LoadEscrowAsync();
            }));

        /// <summary>
        /// Resets the wizard to its intro step (clears sensitive intermediates) and asks
        /// the View to close via <see cref="CloseRequested"/>.
        /// </summary>
        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new DelegateCommand(RequestClose));

        /// <summary>Fired to ask the View to close.</summary>
        public event EventHandler CloseRequested;

        private void RequestClose()
        {
            ResetToIntro();
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        // Retry loop: keep requesting until the server returns a non-empty blob,
        // the VM is disposed, or the wizard is reset. Exponential backoff
        // (2s/4s/8s/16s/30s cap) keeps a long outage from hammering the server.
        // An empty response is logged and retried, since the server may start
        // serving a valid blob mid-session.
        private async Task LoadEscrowAsync()
        {
            ErrorMessage = null;
            int attempt = 0;
            do
            {
                // This is checked before every attempt, so a blob delivered by a parallel loop
                // stops this one without another request.
                if (_sealedEscrowBase64 != null) return;
                if (_vmCts.IsCancellationRequested) return;
                if (await TryLoadEscrowOnceAsync()) return;

                var delay = EscrowRetryDelays[Math.Min(attempt, EscrowRetryDelays.Length - 1)];
                attempt++;
                try
                {
                    // Passing the token lets Dispose break out of a 30s wait immediately instead
                    // of after the delay.
                    await Task.Delay(delay, _vmCts.Token);
                }
                catch (OperationCanceledException)
                {
                    // Vm was disposed during the backoff.
                    break;
                }
            } while (_keyEntryStep != null);
        }

        /// <summary>
        /// One iteration of the escrow retry loop. Returns <c>true</c>
        /// when the blob is in hand and the loop should exit; <c>false</c>
        /// when the loop should back off and try again. Each failure path
        /// emits a distinguishable warn log:
        /// 
        /// 1. Empty blob — server up but no content.
        /// 2. Network/HTTP exception — transient server outage.
        /// 
        /// There is no fixed retry cap; the loop exits only on success, on reset
        /// or when <see cref="Dispose"/> cancels the token.
        /// </summary>
        private async Task<bool> TryLoadEscrowOnceAsync()
        {
            try
            {
                // Any loader exception, including cancellation on dispose, is caught below and
                // reported as a retryable error. The loop's own checks then stop it.
                var b = await _escrowLoader(_vmCts.Token);

                if (string.IsNullOrEmpty(b))
                {
                    SysLog.Warn("Endpoint Key Setup: escrow fetch returned empty payload; will retry.");
                    // The null-conditional covers a reset that happened while the request was in
                    // flight.
                    _keyEntryStep?.SetEscrowError("Recovery service returned an empty payload.");
                    return false;
                }

                // Stored here as well as in the step, so the loop's early-exit check sees it.
                _sealedEscrowBase64 = b;
                _keyEntryStep?.SetSealedEscrow(b);
                return true;
            }
            catch (Exception ex)
            {
                SysLog.Warn(ex, "Endpoint Key Setup: escrow fetch failed; will retry — {0}",
                    ex.Message);
                _keyEntryStep?.SetEscrowError(ex.Message);
                return false;
            }
        }

        // Called when the Key Entry step confirms a key that unseals the account's
        // escrow. Builds the account setup and hands it to the persist pipeline.
        private void OnCandidateConfirmed(byte[] privateKey, PrimeEscrowEnvelope envelope)
        {
            // Multi-entry safety gate: this build only supports single-algorithm accounts.
            // If the server's manifest contains more than one entry, fail loudly rather
            // than silently persist only the first.
            var entryCount = envelope?.Manifest?.Entries?.Count ?? 0;
            if (entryCount > 1)
            {
                SysLog.Warn($"Endpoint Key Setup: escrow manifest has {entryCount} entries; " +
                            "this build only supports single-algorithm accounts.");
                // Terminal block on the wizard UI so the user gets a
                // clear "cannot continue" signal without leaving the page.
                System.Array.Clear(privateKey, 0, privateKey.Length);
                _validatedPrivateKey = null;
                _unsealedEnvelope = null;
                _keyEntryStep?.SetBlockingMessage(
                    "This account uses more than one recovery key algorithm. Please update the application to a newer version to finish setting up this device.");
                return;
            }

            _validatedPrivateKey = privateKey;
            _unsealedEnvelope = envelope;
            var passphrase = _keyEntryStep?.ConvenientPassphrase;
            // With a remember-me passphrase the setup is convenient, otherwise strict;
            // both carry the envelope's legacy key when it has one.
            var legacyProvider = DecodeLegacyKey(_unsealedEnvelope);
            // A passphrase that is empty, not just null, selects the strict setup.
            var setup = !string.IsNullOrEmpty(passphrase)
                ? PrimeAccountSetup.RecoverConvenient(_validatedPrivateKey, passphrase, legacyProvider)
                : PrimeAccountSetup.RecoverStrict(_validatedPrivateKey, legacyProvider);
            _convenientPassphrase = passphrase;
            // Persist right away and close on success; no second Continue click is needed.
            _ = PersistAsync(setup);
        }

        // Converts the envelope's Base64 legacyKey field into raw bytes for
        // RecoverStrict/RecoverConvenient. Returns null when the field is absent or
        // is invalid base64 (a malformed blob from the server should not cause a crash;
        // it disables pre-migration restore). Invalid base64 is logged as a warning.
        private static byte[] DecodeLegacyKey(PrimeEscrowEnvelope envelope)
        {
            if (envelope == null || string.IsNullOrEmpty(envelope.LegacyKey))
                return null;
            try
            {
                return Convert.FromBase64String(envelope.LegacyKey);
            }
            catch (FormatException ex)
            {
                SysLog.Warn("Endpoint Key Setup: legacyKey field in escrow envelope is not valid base64; " +
                            "pre-migration restore disabled on this endpoint. " + ex.Message);
                return null;
            }
        }

        // Advances into Persisting, invokes the host-supplied callback, and
        // routes any failure back to KeyEntry with a user-visible error.
        private async Task PersistAsync(PrimeAccountSetup setup)
        {
            ErrorMessage = null;
            // Entering Persisting sets IsBusy, which the view uses during the await.
            CurrentStep = PrimeKeySetupStep.Persisting;
            try
            {
                // Progress<T> captures the current synchronization context, so reports from the
                // callback update ProgressStatus on the UI thread when created there.
                var progress = new Progress<string>(s => ProgressStatus = s);
                await _persistAction(setup, progress, _vmCts.Token);
                // Ask the View to close on success.
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                // Returns to Key Entry with the same step instance, so the entered key and
                // remember-me choice are still there for another confirm.
                CurrentStep = PrimeKeySetupStep.KeyEntry;
            }
        }

        // Snaps back to Intro and clears the per-attempt state so a future
        // re-open starts fresh.
        private void ResetToIntro()
        {
            ErrorMessage = null;
            ProgressStatus = null;
            _sealedEscrowBase64 = null;
            // Zero sensitive intermediates on cancel.
            if (_validatedPrivateKey != null)
                System.Array.Clear(_validatedPrivateKey, 0, _validatedPrivateKey.Length);
            _validatedPrivateKey = null;
            _unsealedEnvelope = null;
            // Nulling the step also stops any running escrow loop after its next check of the
            // do-while condition.
            _keyEntryStep = null;
            _endpointModeStep = null;
            _passphraseStep = null;
            _keyDeliveryStep?.Dispose();
            _keyDeliveryStep = null;
            _convenientPassphrase = null;
            CurrentStep = PrimeKeySetupStep.Intro;
            OnPropertyChanged(nameof(KeyEntryStep));
            OnPropertyChanged(nameof(EndpointModeStep));
            OnPropertyChanged(nameof(PassphraseStep));
            OnPropertyChanged(nameof(KeyDeliveryStep));
        }

        /// <summary>
        /// Cancels any in-flight fetch / persist callback, resets to Intro, and
        /// disposes the cancellation source.
        /// </summary>
        public void Dispose()
        {
            // Cancel runs before ResetToIntro, so an in-flight fetch or persist sees cancellation
            // before the state it reports into is cleared.
            try { _vmCts.Cancel(); }
            catch (ObjectDisposedException) { /* already disposed; idempotent */ }
            ResetToIntro();
            // Dispose is not guarded. ResetToIntro runs again on a second call, and that is
            // harmless because every field it touches is already null.
            _vmCts.Dispose();
        }
    }
}

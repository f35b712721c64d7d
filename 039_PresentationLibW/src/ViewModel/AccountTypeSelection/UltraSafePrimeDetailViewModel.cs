/*
 * Drives a setup wizard for a prime account. ContinueFromIntroCommand generates a P256 keypair and
 * a 24-word recovery phrase, then shows a PrimeKeyDeliveryViewModel. That delivery step calls back
 * into OnKeyDeliveryConfirmed, which builds a strict or convenient PrimeAccountSetup and awaits
 * the injected migration delegate with progress and cancellation. The wizard then ends at
 * Completed, or goes back to KeyDelivery on failure. ErrorMessage enables RetryCommand, which
 * wipes all key state and returns to Intro. Dispose cancels a running migration and defers that
 * cleanup until the migration finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using VALSAFEN.Client.Core.Secure.Container;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Holds the generated key bytes, the built setup and a cancellation source, all released
    /// through ResetToIntro and Dispose.
    /// </summary>
    public sealed class UltraSafePrimeDetailViewModel : NotificationObject, IDisposable
    {
        /// <summary>
        /// The generator's output must have exactly this many words; a 12-word result, for example,
        /// throws in GenerateKeypairAndShowDelivery and ends up as ErrorMessage.
        /// </summary>
        private const int RecoveryPhraseWordCount = 24;

        private readonly IRecoveryPhraseGenerator _phraseGenerator;
        private readonly IPrimeKeyDeliverySink _deliverySink;
        private readonly string _accountEmail;
        /// <summary>
        /// Awaited with the built setup, a progress reporter that feeds ProgressStatus, and the
        /// view model's token, which Dispose cancels.
        /// </summary>
        private readonly Func<PrimeAccountSetup, IProgress<string>, CancellationToken, Task> _dataMigrationAction;

        private PrimeWizardStep _currentStep;
        private PrimeEndpointModeViewModel _endpointModeStep;
        private PrimeConvenientPassphraseViewModel _passphraseStep;
        private PrimeKeyDeliveryViewModel _keyDeliveryStep;
        private byte[] _generatedPrivateKey;
        private byte[] _generatedPublicKey;
        private PrimeAccountSetup _setup;
        private string[] _recoveryPhrase;
        private string _progressStatus;
        private string _errorMessage;
        private Task _migrationTask;
        /// <summary>
        /// Set on delivery confirmation and cleared on a build failure, a migration failure or a
        /// reset; while it is true, further confirmations are ignored, including after a successful
        /// migration.
        /// </summary>
        private bool _migrationStarted;
        private ICommand _continueFromIntroCommand;
        private ICommand _retryCommand;
        private readonly CancellationTokenSource _vmCts = new CancellationTokenSource();

        public UltraSafePrimeDetailViewModel(
            IRecoveryPhraseGenerator phraseGenerator,
            IPrimeKeyDeliverySink deliverySink,
            string accountEmail,
            Func<PrimeAccountSetup, IProgress<string>, CancellationToken, Task> dataMigrationAction)
        {
            _phraseGenerator = phraseGenerator ?? throw new ArgumentNullException(nameof(phraseGenerator));
            _deliverySink = deliverySink ?? throw new ArgumentNullException(nameof(deliverySink));
            // Unlike the other arguments it is not null-checked; it is only handed to the delivery
            // step.
            _accountEmail = accountEmail;
            _dataMigrationAction = dataMigrationAction ?? throw new ArgumentNullException(nameof(dataMigrationAction));
        }

        public string Heading
        {
            get { return Properties.Resources.AccountTypeSelection_UltraSafePrime_Heading; }
        }

        public string IntroBody
        {
            get { return Properties.Resources.AccountTypeSelection_UltraSafePrime_IntroBody; }
        }

        public string IntroWarning
        {
            get { return Properties.Resources.AccountTypeSelection_UltraSafePrime_IntroWarning; }
        }

        public PrimeWizardStep CurrentStep
        {
            get { return _currentStep; }
            private set
            {
                if (_currentStep == value)
                {
                    return;
                }

                _currentStep = value;
                // Every Is* property is computed from CurrentStep and has no notifications of its
                // own, so each one must be raised here.
                OnPropertyChanged(nameof(CurrentStep));
                OnPropertyChanged(nameof(IsIntroStep));
                OnPropertyChanged(nameof(IsEndpointModeStep));
                OnPropertyChanged(nameof(IsConvenientPassphraseStep));
                OnPropertyChanged(nameof(IsKeyDeliveryStep));
                OnPropertyChanged(nameof(IsDataMigrationStep));
                OnPropertyChanged(nameof(IsCompleted));
                OnPropertyChanged(nameof(IsInProgress));
            }
        }

        public bool IsIntroStep
        {
            get { return CurrentStep == PrimeWizardStep.Intro; }
        }

        public bool IsEndpointModeStep
        {
            get { return CurrentStep == PrimeWizardStep.EndpointModeSelection; }
        }

        public bool IsConvenientPassphraseStep
        {
            get { return CurrentStep == PrimeWizardStep.ConvenientPassphraseEntry; }
        }

        public bool IsKeyDeliveryStep
        {
            get { return CurrentStep == PrimeWizardStep.KeyDelivery; }
        }

        public bool IsDataMigrationStep
        {
            get { return CurrentStep == PrimeWizardStep.DataMigration; }
        }

        public bool IsCompleted
        {
            get { return CurrentStep == PrimeWizardStep.Completed; }
        }

        public bool IsInProgress
        {
            // Shares its condition with IsDataMigrationStep.
            get { return CurrentStep == PrimeWizardStep.DataMigration; }
        }

        public PrimeEndpointModeViewModel EndpointModeStep
        {
            get { return _endpointModeStep; }
        }

        public PrimeConvenientPassphraseViewModel PassphraseStep
        {
            get { return _passphraseStep; }
        }

        public PrimeKeyDeliveryViewModel KeyDeliveryStep
        {
            get { return _keyDeliveryStep; }
        }

        public string ProgressStatus
        {
            get { return _progressStatus; }
            private set
            {
                if (_progressStatus == value)
                {
                    return;
                }

                _progressStatus = value;
                OnPropertyChanged(nameof(ProgressStatus));
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                if (_errorMessage == value)
                {
                    return;
                }

                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
                // RetryCommand's CanExecute reads HasError, so it is re-queried on each change;
                // before RetryCommand is first read, the cast yields null and nothing is raised.
                OnPropertyChanged(nameof(HasError));
                (_retryCommand as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }

        public bool HasError
        {
            get { return !string.IsNullOrEmpty(ErrorMessage); }
        }

        public ICommand ContinueFromIntroCommand
        {
            get
            {
                // Created lazily on first read; a failure in the handler leaves CurrentStep at
                // Intro and shows the exception text in ErrorMessage.
                return _continueFromIntroCommand
                    ?? (_continueFromIntroCommand = new DelegateCommand(GenerateKeypairAndShowDelivery));
            }
        }

        public ICommand RetryCommand
        {
            get
            {
                // Enabled only while HasError is true.
                return _retryCommand
                    ?? (_retryCommand = new DelegateCommand(ResetToIntro, () => HasError));
            }
        }

        private void OnKeyDeliveryConfirmed()
        {
            // Blocks a second migration from starting if the delivery step confirms again while
            // one is running or already done.
            if (_migrationStarted)
            {
                return;
            }

            _migrationStarted = true;
            ErrorMessage = null;

            // The convenient setup is chosen only for a non-empty passphrase; null, an empty
            // string or a missing delivery step all lead to the strict setup.
            string convenientPassphrase = _keyDeliveryStep?.ConvenientPassphrase;
            if (!string.IsNullOrEmpty(convenientPassphrase))
            {
                BuildConvenientSetupAndMigrate(convenientPassphrase);
                return;
            }

            BuildStrictSetupAndMigrate();
        }

        private void GenerateKeypairAndShowDelivery()
        {
            try
            {
                P256KeyPair keyPair = P256.GenerateKeyPair();
                _generatedPrivateKey = keyPair.PrivateKey;
                _generatedPublicKey = keyPair.PublicKey;

                // The phrase is derived from the raw private key bytes, not from a separate
                // secret.
                _recoveryPhrase = _phraseGenerator.GeneratePhrase(_generatedPrivateKey);
                // If this check fails, the key fields are already set and stay that way until a
                // reset.
                if (_recoveryPhrase == null || _recoveryPhrase.Length != RecoveryPhraseWordCount)
                {
                    throw new InvalidOperationException(string.Format(
                        "Prime recovery phrase generator must return exactly {0} words.",
                        RecoveryPhraseWordCount));
                }

                // OnKeyDeliveryConfirmed is passed as the callback, which is how the delivery step
                // hands control back to this wizard.
                _keyDeliveryStep = new PrimeKeyDeliveryViewModel(
                    _generatedPrivateKey,
                    _recoveryPhrase,
                    _accountEmail,
                    _deliverySink,
                    OnKeyDeliveryConfirmed);
                // KeyDeliveryStep has no setter, so its change must be raised by hand before the
                // step that shows it becomes current.
                OnPropertyChanged(nameof(KeyDeliveryStep));
                CurrentStep = PrimeWizardStep.KeyDelivery;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }

        private void BuildStrictSetupAndMigrate()
        {
            try
            {
                _setup = PrimeAccountSetup.RecoverStrict(_generatedPrivateKey, null);
                // The async method runs synchronously up to its first await, so CurrentStep is
                // already DataMigration when this returns; its own exceptions are caught inside
                // it, so this catch only sees failures from building the setup. The task is kept
                // for Dispose.
                _migrationTask = ExecuteDataMigrationAsync();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                // Clearing the guard lets the user confirm again, which retries the build.
                _migrationStarted = false;
            }
        }

        private void BuildConvenientSetupAndMigrate(string passphrase)
        {
            try
            {
                _setup = PrimeAccountSetup.RecoverConvenient(_generatedPrivateKey, passphrase, null);
                _migrationTask = ExecuteDataMigrationAsync();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                _migrationStarted = false;
            }
        }

        private async Task ExecuteDataMigrationAsync()
        {
            // Reachable only if the build left _setup null; the message is set without touching
            // the step.
            if (_setup == null)
            {
                ErrorMessage = "Recovery phrase has not been generated yet.";
                return;
            }

            ErrorMessage = null;
            CurrentStep = PrimeWizardStep.DataMigration;

            try
            {
                // Progress<T> posts reports to the synchronization context current at its
                // creation, which here is the context of whoever called OnKeyDeliveryConfirmed.
                var progress = new Progress<string>(s => ProgressStatus = s);
                await _dataMigrationAction(_setup, progress, _vmCts.Token);
                // Reached only when the delegate completes; a cancellation is swallowed below and
                // leaves CurrentStep at DataMigration.
                CurrentStep = PrimeWizardStep.Completed;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                // Going back to KeyDelivery and clearing the guard lets a new confirmation build a
                // fresh setup and run the migration again.
                CurrentStep = PrimeWizardStep.KeyDelivery;
                _migrationStarted = false;
            }
        }

        private void ResetToIntro()
        {
            ErrorMessage = null;
            ProgressStatus = null;

            // Both are disposed before their references are dropped, because nothing else releases
            // them afterwards.
            _keyDeliveryStep?.Dispose();
            _setup?.Dispose();
            _setup = null;

            if (_generatedPrivateKey != null)
            {
                // Zeroes the key bytes in place, so the array's contents do not outlive the reset.
                Array.Clear(_generatedPrivateKey, 0, _generatedPrivateKey.Length);
            }

            _generatedPrivateKey = null;
            _generatedPublicKey = null;
            _recoveryPhrase = null;
            _passphraseStep = null;
            _keyDeliveryStep = null;
            _endpointModeStep = null;
            _migrationStarted = false;

            // The step models have no setters, so their cleared values are raised by hand after
            // the step change.
            CurrentStep = PrimeWizardStep.Intro;
            OnPropertyChanged(nameof(EndpointModeStep));
            OnPropertyChanged(nameof(PassphraseStep));
            OnPropertyChanged(nameof(KeyDeliveryStep));
        }

        public void Dispose()
        {
            try
            {
                // On a second Dispose call the source is already disposed, so Cancel throws
                // ObjectDisposedException, which is ignored here.
                _vmCts.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }

            Task migration = _migrationTask;
            if (migration != null && !migration.IsCompleted)
            {
                // Cleanup waits until the migration has ended, so the key and setup are not wiped
                // while the delegate may still use them; the continuation runs on the default
                // thread-pool scheduler, not on the caller's context.
                migration.ContinueWith(_ =>
                {
                    ResetToIntro();
                    _vmCts.Dispose();
                }, TaskScheduler.Default);
                return;
            }

            ResetToIntro();
            _vmCts.Dispose();
        }
    }
}

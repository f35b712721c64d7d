using System;
using System.Threading.Tasks;
using System.Windows;
using PresentationLibW.ViewModel.AccountTypeSelection;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure.Container;

namespace PresentationLibW.View
{
    /// <summary>
    /// Modal wizard for setting up Prime account keys.
    /// </summary>
    public partial class PrimeKeySetupWindow : Window
    {
        public PrimeKeySetupWindow(PrimeKeySetupWizardViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // The view model asks to close after the key is stored (still on its Persisting step,
            // a success) or on Cancel (back on Intro).
            viewModel.CloseRequested += (_, __) =>
            {
                DialogResult = viewModel.IsPersistingStep;
                Close();
            };
            // The view model is disposed however the window closes, including the title bar
            // button.
            Closed += (_, __) => viewModel.Dispose();
        }

        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            // Closing through the button always reports success, and ShowDialog then returns true.
            DialogResult = true;
            Close();
        }
    }

    /// <summary>
    /// Helper for creating and configuring the PrimeKeySetupWindow.
    /// </summary>
    public static class PrimeKeySetupWindowHelper
    {
        /// <summary>
        /// Determines if the wizard should be shown for this account.
        /// </summary>
        public static bool ShouldShow(Account account)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));

            // Only Prime accounts with no stored encrypted private key need the wizard; a
            // non-empty key skips it.
            return account.SecurityType == SecurityType.UltraSafePrime &&
                   string.IsNullOrEmpty(account.PassPhraseEncrypted);
        }

        /// <summary>
        /// Creates the view model with appropriate callbacks.
        /// </summary>
        public static PrimeKeySetupWizardViewModel BuildViewModel(
            Account account,
            Action<Account> saveAccount)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));

            if (saveAccount == null)
                throw new ArgumentNullException(nameof(saveAccount));

            return new PrimeKeySetupWizardViewModel(
                new Bip39RecoveryPhraseGenerator(),
                ct => Task.Run(() =>
                {
                    // WebExecutor's implicit conversion wraps the wizard's token.
                    var secureKey = account.BackupServer.GetEncKey((WebExecutor)ct);
                    // A null or empty key from the server becomes null for the view model, not an
                    // empty string.
                    if (secureKey != null && secureKey.Length > 0)
                    {
                        return secureKey.ToInsecureString();
                    }
                    return null;
                }, ct),
                async (setup, progress, ct) =>
                {
                    await Task.Run(() =>
                    {
                        // Checked once before any change, so a cancellation after this point still
                        // applies and saves the setup.
                        ct.ThrowIfCancellationRequested();

                        try
                        {
                            setup.ApplyTo(account);
                            // The account is persisted before the unlocked key is attached, so a
                            // failing save leaves no unlocked key in the session.
                            saveAccount(account);

                            account.AttachUnlockedKekPriv(setup.PrivateKey);
                        }
                        finally
                        {
                            // Disposed in finally so the generated key material is released
                            // whether applying, saving or attaching succeeds or throws.
                            setup.Dispose();
                        }
                    }, ct);
                },
                new DefaultPrimeKeyDeliverySink(),
                account.Email
            );
        }

        /// <summary>
        /// Shows the wizard as a modal dialog.
        /// </summary>
        public static bool ShowDialog(Account account, Action<Account> saveAccount)
        {
            var viewModel = BuildViewModel(account, saveAccount);
            var window = new PrimeKeySetupWindow(viewModel);

            // Owner is set only when a main window exists and is not this window, since a window
            // cannot own itself.
            if (Application.Current?.MainWindow != null && Application.Current.MainWindow != window)
            {
                window.Owner = Application.Current.MainWindow;
            }

            return window.ShowDialog() == true;
        }
    }
}

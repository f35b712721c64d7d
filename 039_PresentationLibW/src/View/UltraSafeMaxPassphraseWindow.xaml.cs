using System.Threading;
using System.Windows;
using System.Windows.Controls;
using PresentationLibW.ViewModel.KeyRecovery;

namespace PresentationLibW.View;

/// <summary>
/// Modal dialog that asks the user for their UltraSafeMax passphrase.
/// The window owns no cryptography — it only forwards the password to the
/// supplied <see cref="UltraSafeMaxRecoveryViewModel"/>.
/// </summary>
public partial class UltraSafeMaxPassphraseWindow : Window
{
    private readonly UltraSafeMaxRecoveryViewModel _viewModel;

    /// <summary>
    /// Constructs the window with the view model that owns the passphrase
    /// state, the busy flag, and the error message.
    /// </summary>
    /// <param name="viewModel">Initialized view model. Must not be null.</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="viewModel"/> is null.</exception>
    public UltraSafeMaxPassphraseWindow(UltraSafeMaxRecoveryViewModel viewModel)
    {
        // The XAML bindings resolve against the DataContext set below, so it must be assigned
        // after the component tree exists.
        InitializeComponent();
        _viewModel = viewModel ?? throw new System.ArgumentNullException(nameof(viewModel));
        DataContext = viewModel;
    }

    /// <summary>
    /// Encrypted passphrase returned to the caller once the user confirms
    /// and the view model's verification succeeds.
    /// </summary>
    public string? ConfirmedSecret { get; private set; }

    private void PassphraseBoxOnPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (sender is PasswordBox box)
        {
            // PasswordBox.Password cannot be bound in XAML, so each keystroke is pushed into the
            // view model here, which also refreshes CanConfirm.
            _viewModel.PassPhrase = box.Password;
        }
    }

    private async void OnConfirmClicked(object sender, RoutedEventArgs e)
    {
        // On failure the view model has already set ErrorMessage and returns null, so the dialog
        // stays open for another try.
        string? encrypted = await _viewModel.TryConfirmAsync(CancellationToken.None);
        if (encrypted is null)
        {
            return;
        }

        // The secret must be set before DialogResult, because assigning DialogResult ends
        // ShowDialog and the caller reads ConfirmedSecret right after.
        ConfirmedSecret = encrypted;
        DialogResult = true;
        Close();
    }

    /// <summary>
    /// An explicit false lets ShowDialog callers tell a Cancel click from any other close.
    /// </summary>
    private void OnCancelClicked(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}

/// <summary>
/// Helper class that wires up the <see cref="UltraSafeMaxPassphraseWindow"/>
/// to the existing <c>Account</c> plumbing.
/// </summary>
public static class UltraSafeMaxRecoveryWindowHelper
{
    /// <summary>
    /// Shows the passphrase dialog and, on a successful verification,
    /// assigns the encrypted passphrase to
    /// <see cref="VALSAFEN.Client.Core.AccountManagement.User.Account.PassPhraseEncrypted"/>
    /// when it was blank and persists the account.
    /// </summary>
    /// <param name="account">The current account.</param>
    /// <param name="saveAccount">
    /// Delegate that persists the account. Invoked with <paramref name="account"/>.
    /// </param>
    /// <returns>
    /// <see langword="true"/> when the passphrase was confirmed;
    /// <see langword="false"/> when the user cancelled.
    /// </returns>
    public static bool ShowDialog(
        VALSAFEN.Client.Core.AccountManagement.User.Account account,
        System.Action<VALSAFEN.Client.Core.AccountManagement.User.Account> saveAccount)
    {
        if (account is null)
        {
            throw new System.ArgumentNullException(nameof(account));
        }

        if (saveAccount is null)
        {
            throw new System.ArgumentNullException(nameof(saveAccount));
        }

        var viewModel = new UltraSafeMaxRecoveryViewModel(
            protectSecret: VALSAFEN.Client.Core.Secure.ProtectString.Protect,
            verifySecret: (encrypted, ct) => System.Threading.Tasks.Task.Run(
                () => { account.VerifyPassPhrase(encrypted); },
                ct));

        var window = new UltraSafeMaxPassphraseWindow(viewModel);
        // A window cannot own itself. The owner is set only when a main window exists, so the
        // dialog centers on it.
        if (Application.Current?.MainWindow is not null
            && !ReferenceEquals(Application.Current.MainWindow, window))
        {
            window.Owner = Application.Current.MainWindow;
        }

        // Read before the dialog runs, so the decision below reflects the account as it was on
        // entry.
        bool hadExistingPassword = !string.IsNullOrEmpty(account.PassPhraseEncrypted);
        bool? result = window.ShowDialog();
        // Cancel, closing the window, or a missing secret all count as not confirmed, and the
        // account is left untouched.
        if (result != true || string.IsNullOrEmpty(window.ConfirmedSecret))
        {
            return false;
        }

        // An existing encrypted key is never overwritten. Only a blank one is filled in and
        // persisted.
        if (!hadExistingPassword)
        {
            account.PassPhraseEncrypted = window.ConfirmedSecret;
            saveAccount(account);
        }

        return true;
    }
}

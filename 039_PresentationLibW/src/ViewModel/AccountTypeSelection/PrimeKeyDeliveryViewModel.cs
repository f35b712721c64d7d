/*
 * Presents a newly created private key and its recovery phrase, and keeps the user from moving on
 * until two acknowledgments are ticked. The copy, QR and print commands hand the key or phrase to
 * the injected sink, and saving goes through PrimeKeyFileEnvelope; each reports success with a
 * toast message. A separate opt-in flow collects a passphrase twice and copies it into
 * ConvenientPassphrase only when both entries match. Commands are created lazily on first read, so
 * setters that affect their can-execute state check for null before raising CanExecuteChanged.
 * Dispose zeroes the key array, which is held by reference from the caller.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using PresentationLibW.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Shows the private key and recovery phrase after account creation so
    /// the user holds them before continuing.
    ///
    /// The actual clipboard, QR, printing and save-dialog work is delegated
    /// to an <see cref="IPrimeKeyDeliverySink"/>.
    /// </summary>
    public sealed class PrimeKeyDeliveryViewModel : NotificationObject, IDisposable
    {
        /// <summary>
        /// Words per column. A 24-word phrase splits into 1-12 and 13-24, and a phrase of 12 words
        /// or fewer leaves the second column empty.
        /// </summary>
        private const int RecoveryPhraseHalfLength = 12;

        /// <summary>
        /// Passed to the sink on every copy; the internal constructor lets a different delay be
        /// supplied instead.
        /// </summary>
        public static readonly TimeSpan DefaultClipboardAutoClear = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan DefaultToastLifetime = TimeSpan.FromSeconds(4);

        /// <summary>
        /// Stored by reference rather than copied, so Dispose clears the caller's array as well.
        /// </summary>
        private readonly byte[] _privateKey;
        private readonly string[] _phrase;
        private readonly string _accountEmail;
        private readonly IPrimeKeyDeliverySink _sink;
        private readonly Action _onConfirmed;
        private readonly TimeSpan _clipboardAutoClearAfter;

        private bool _isPhraseVisible;
        private string _toastMessage;
        private DateTime _toastExpiresUtc;
        private BitmapSource _qrCode;
        private string _savedFilePath;
        private bool _isRememberMeOpen;
        private bool _isRememberMeConfigured;
        private string _convenientPassphrase;
        /// <summary>
        /// Both entry fields start empty rather than null, and their setters turn null into empty.
        /// This lets the ConfirmRememberMeCommand check read Length safely.
        /// </summary>
        private string _rememberMePassphrase = string.Empty;
        private string _rememberMePassphraseConfirm = string.Empty;
        private bool _isPhraseStoredAcknowledged;
        private bool _isDataLossAcknowledged;

        public PrimeKeyDeliveryViewModel(
            byte[] privateKey,
            string[] phrase,
            string accountEmail,
            IPrimeKeyDeliverySink sink,
            Action onConfirmed)
            : this(privateKey, phrase, accountEmail, sink, onConfirmed, DefaultClipboardAutoClear)
        {
        }

        /// <summary>
        /// Overload that takes the clipboard auto-clear delay explicitly; the
        /// public constructor uses <see cref="DefaultClipboardAutoClear"/>.
        /// </summary>
        internal PrimeKeyDeliveryViewModel(
            byte[] privateKey,
            string[] phrase,
            string accountEmail,
            IPrimeKeyDeliverySink sink,
            Action onConfirmed,
            TimeSpan clipboardAutoClearAfter)
        {
            // The email alone may be null. In the saved file header it then prints as an empty
            // account value.
            _privateKey = privateKey ?? throw new ArgumentNullException("privateKey");
            _phrase = phrase ?? throw new ArgumentNullException("phrase");
            _accountEmail = accountEmail;
            _sink = sink ?? throw new ArgumentNullException("sink");
            _onConfirmed = onConfirmed ?? throw new ArgumentNullException("onConfirmed");
            _clipboardAutoClearAfter = clipboardAutoClearAfter;
        }

        public bool IsPhraseVisible
        {
            get
            {
                return _isPhraseVisible;
            }
            private set
            {
                // Unchanged writes return early. Otherwise both this property and its inverse
                // IsPhraseHidden are notified, so bindings to either one update.
                if (_isPhraseVisible == value)
                {
                    return;
                }
                _isPhraseVisible = value;
                OnPropertyChanged("IsPhraseVisible");
                OnPropertyChanged("IsPhraseHidden");
            }
        }

        public bool IsPhraseHidden
        {
            get
            {
                return !_isPhraseVisible;
            }
        }

        /// <summary>
        /// The recovery phrase's words 1-12 — the first of the two-half
        /// column layout (see <see cref="RecoveryPhraseSecondHalf"/>).
        /// </summary>
        public IReadOnlyList<RecoveryPhraseWordViewModel> RecoveryPhraseFirstHalf
        {
            get
            {
                // A fresh array is built on every read. Numbering comes from the Select index plus
                // one, so the first word shows as 1.
                return _phrase
                    .Take(RecoveryPhraseHalfLength)
                    .Select((word, i) => new RecoveryPhraseWordViewModel(i + 1, word))
                    .ToArray();
            }
        }

        /// <summary>
        /// The recovery phrase's remaining words — the second of the
        /// two-half column layout, numbered from 13.
        /// </summary>
        public IReadOnlyList<RecoveryPhraseWordViewModel> RecoveryPhraseSecondHalf
        {
            get
            {
                // Select's index restarts at 0 after Skip, so 12 + 1 is added: the 13th word gets
                // i = 0 and shows as 13.
                return _phrase
                    .Skip(RecoveryPhraseHalfLength)
                    .Select((word, i) => new RecoveryPhraseWordViewModel(i + RecoveryPhraseHalfLength + 1, word))
                    .ToArray();
            }
        }

        public string ToastMessage
        {
            get
            {
                return _toastMessage;
            }
            private set
            {
                if (_toastMessage == value)
                {
                    return;
                }
                _toastMessage = value;
                OnPropertyChanged("ToastMessage");
                OnPropertyChanged("HasToast");
            }
        }

        public bool HasToast
        {
            get
            {
                // Null and empty both count as no toast, and ToastMessage starts out null.
                return !string.IsNullOrEmpty(_toastMessage);
            }
        }

        public BitmapSource QrCode
        {
            get
            {
                return _qrCode;
            }
            private set
            {
                if (_qrCode == value)
                {
                    return;
                }
                _qrCode = value;
                OnPropertyChanged("QrCode");
                OnPropertyChanged("IsQrCodeVisible");
            }
        }

        public bool IsQrCodeVisible
        {
            get
            {
                return _qrCode != null;
            }
        }

        public string SavedFilePath
        {
            get
            {
                return _savedFilePath;
            }
            private set
            {
                if (_savedFilePath == value)
                {
                    return;
                }
                _savedFilePath = value;
                OnPropertyChanged("SavedFilePath");
                OnPropertyChanged("HasSavedFile");
            }
        }

        public bool HasSavedFile
        {
            get
            {
                return !string.IsNullOrEmpty(_savedFilePath);
            }
        }

        public bool IsRememberMeOpen
        {
            get
            {
                return _isRememberMeOpen;
            }
            private set
            {
                if (_isRememberMeOpen == value)
                {
                    return;
                }
                _isRememberMeOpen = value;
                OnPropertyChanged("IsRememberMeOpen");
            }
        }

        /// <summary>
        /// True once the user has opted in and confirmed their passphrase (via
        /// <see cref="ConfirmRememberMeCommand"/>).
        /// </summary>
        public bool IsRememberMeConfigured
        {
            get
            {
                return _isRememberMeConfigured;
            }
            private set
            {
                if (_isRememberMeConfigured == value)
                {
                    return;
                }
                _isRememberMeConfigured = value;
                OnPropertyChanged("IsRememberMeConfigured");
                OnPropertyChanged("IsRememberMeChecked");

                // Opening the disclosure is allowed only while nothing is configured. A change
                // here must therefore re-query OpenRememberMeCommand, if it has been created.
                DelegateCommandBase opener = _openRememberMeCommand as DelegateCommand;
                if (opener != null)
                {
                    opener.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Bindable representation of the "Remember me" checkbox's IsChecked
        /// state: checking it (currently unchecked) opens the passphrase
        /// disclosure and defers configuration until
        /// <see cref="ConfirmRememberMeCommand"/> runs; unchecking (currently
        /// checked) clears the confirmed convenient passphrase.
        /// </summary>
        public bool IsRememberMeChecked
        {
            get
            {
                return _isRememberMeConfigured;
            }
            set
            {
                // Ticking does not configure anything yet. The fields are cleared and the
                // disclosure opens, while IsRememberMeConfigured stays false.
                if (value && !_isRememberMeConfigured)
                {
                    // reset the two passphrase fields so no stale text is
                    // visible when the disclosure reopens
                    RememberMePassphrase = string.Empty;
                    RememberMePassphraseConfirm = string.Empty;
                    IsRememberMeOpen = true;
                    // The getter still returns false here, so raising this change pushes the
                    // checkbox back to unticked. It stays unticked until ConfirmRememberMeCommand
                    // sets IsRememberMeConfigured.
                    OnPropertyChanged("IsRememberMeChecked");
                    return;
                }
                // A write that matches the current state, such as true while already configured,
                // falls through with no effect.
                if (!value && _isRememberMeConfigured)
                {
                    // discard the convenient passphrase first
                    _convenientPassphrase = null;
                    // This setter also notifies IsRememberMeChecked and re-enables
                    // OpenRememberMeCommand.
                    IsRememberMeConfigured = false;
                    OnPropertyChanged("ConvenientPassphrase");
                }
            }
        }

        public string RememberMePassphrase
        {
            get
            {
                return _rememberMePassphrase;
            }
            set
            {
                // A null from a binding is stored as empty, so the length and equality checks in
                // ConfirmRememberMeCommand stay well defined.
                string normalized = value ?? string.Empty;
                if (_rememberMePassphrase == normalized)
                {
                    return;
                }
                _rememberMePassphrase = normalized;
                OnPropertyChanged("RememberMePassphrase");

                // A change in either field can flip whether the two entries match. For example,
                // "abc" against "ab" is disabled, and it becomes enabled once the second field
                // reaches "abc".
                DelegateCommandBase confirmer = _confirmRememberMeCommand as DelegateCommand;
                if (confirmer != null)
                {
                    confirmer.RaiseCanExecuteChanged();
                }
            }
        }

        public string RememberMePassphraseConfirm
        {
            get
            {
                return _rememberMePassphraseConfirm;
            }
            set
            {
                string normalized = value ?? string.Empty;
                if (_rememberMePassphraseConfirm == normalized)
                {
                    return;
                }
                _rememberMePassphraseConfirm = normalized;
                OnPropertyChanged("RememberMePassphraseConfirm");

                DelegateCommandBase confirmer = _confirmRememberMeCommand as DelegateCommand;
                if (confirmer != null)
                {
                    confirmer.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The passphrase for convenient mode — non-null only after the user
        /// both opted into remembering and confirmed their passphrase.
        /// </summary>
        public string ConvenientPassphrase
        {
            get
            {
                return _convenientPassphrase;
            }
        }

        public bool IsPhraseStoredAcknowledged
        {
            get
            {
                return _isPhraseStoredAcknowledged;
            }
            set
            {
                if (_isPhraseStoredAcknowledged == value)
                {
                    return;
                }
                _isPhraseStoredAcknowledged = value;
                OnPropertyChanged("IsPhraseStoredAcknowledged");
                OnPropertyChanged("IsConfirmable");

                // Confirm can run only when both flags are true, so a change to either flag must
                // re-query it.
                DelegateCommandBase confirmer = _confirmCommand as DelegateCommand;
                if (confirmer != null)
                {
                    confirmer.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsDataLossAcknowledged
        {
            get
            {
                return _isDataLossAcknowledged;
            }
            set
            {
                if (_isDataLossAcknowledged == value)
                {
                    return;
                }
                _isDataLossAcknowledged = value;
                OnPropertyChanged("IsDataLossAcknowledged");
                OnPropertyChanged("IsConfirmable");

                DelegateCommandBase confirmer = _confirmCommand as DelegateCommand;
                if (confirmer != null)
                {
                    confirmer.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// True only when both acknowledgment checkboxes are ticked — "Continue"
        /// stays disabled until then.
        /// </summary>
        public bool IsConfirmable
        {
            get
            {
                // For example, ticking only the phrase-stored box gives true && false, which
                // leaves Continue disabled.
                return _isPhraseStoredAcknowledged && _isDataLossAcknowledged;
            }
        }

        private ICommand _showPhraseCommand;
        public ICommand ShowPhraseCommand
        {
            get
            {
                if (_showPhraseCommand == null)
                {
                    _showPhraseCommand = new DelegateCommand(() =>
                    {
                        IsPhraseVisible = true;
                    });
                }
                return _showPhraseCommand;
            }
        }

        private ICommand _hidePhraseCommand;
        public ICommand HidePhraseCommand
        {
            get
            {
                if (_hidePhraseCommand == null)
                {
                    _hidePhraseCommand = new DelegateCommand(() =>
                    {
                        IsPhraseVisible = false;
                    });
                }
                return _hidePhraseCommand;
            }
        }

        private ICommand _copyCommand;
        public ICommand CopyToClipboardCommand
        {
            get
            {
                if (_copyCommand == null)
                {
                    _copyCommand = new DelegateCommand(() =>
                    {
                        // The key goes to the sink as Base64 together with the auto-clear delay.
                        // The toast follows once the sink call returns.
                        _sink.CopyToClipboard(KeyAsBase64(), _clipboardAutoClearAfter);
                        ShowToast(Resources.AccountTypeSelection_UltraSafePrime_KeyDelivery_Clipboard_ToastCopied);
                    });
                }
                return _copyCommand;
            }
        }

        private ICommand _showQrCommand;
        public ICommand ShowQrCodeCommand
        {
            get
            {
                if (_showQrCommand == null)
                {
                    _showQrCommand = new DelegateCommand(() =>
                    {
                        // an already rendered code is reused — only notify

                        if (_qrCode == null)
                        {
                            // Rendering happens only on the first show. The bitmap stays in
                            // _qrCode until HideQrCodeCommand clears it, so a second show skips
                            // the sink.
                            QrCode = _sink.RenderQrCode(KeyAsBase64());
                        }
                        else
                        {
                            OnPropertyChanged("IsQrCodeVisible");
                        }
                    });
                }
                return _showQrCommand;
            }
        }

        private ICommand _hideQrCommand;
        public ICommand HideQrCodeCommand
        {
            get
            {
                if (_hideQrCommand == null)
                {
                    _hideQrCommand = new DelegateCommand(() =>
                    {
                        // Dropping the bitmap makes the next show render again, and the setter
                        // flips IsQrCodeVisible to false.
                        QrCode = null;
                    });
                }
                return _hideQrCommand;
            }
        }

        private ICommand _printCommand;
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new DelegateCommand(() =>
                    {
                        // The toast appears only when the sink returns true; a false result shows
                        // nothing.
                        if (_sink.PrintRecoveryPhrase(_phrase, _accountEmail))
                        {
                            ShowToast(Resources.AccountTypeSelection_UltraSafePrime_KeyDelivery_Print_ToastSent);
                        }
                    });
                }
                return _printCommand;
            }
        }

        private ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(() =>
                    {
                        // A null or empty path, such as from a cancelled prompt, ends the command
                        // with no file written and no toast.
                        string path = _sink.PromptForSavePath(PrimeKeyFileEnvelope.DefaultFileName);
                        if (string.IsNullOrEmpty(path))
                        {
                            return;
                        }
                        // If the write throws, the exception leaves the command before
                        // SavedFilePath or the toast changes.
                        PrimeKeyFileEnvelope.WriteToFile(path, _privateKey, _accountEmail, DateTime.UtcNow);
                        SavedFilePath = path;
                        ShowToast(Resources.AccountTypeSelection_UltraSafePrime_KeyDelivery_File_ToastSaved);
                    });
                }
                return _saveCommand;
            }
        }

        private ICommand _openRememberMeCommand;
        public ICommand OpenRememberMeCommand
        {
            get
            {
                if (_openRememberMeCommand == null)
                {
                    // Clears any text left from an earlier attempt before showing the disclosure.
                    // The command is disabled once a passphrase is configured.
                    _openRememberMeCommand = new DelegateCommand(() =>
                    {
                        RememberMePassphrase = string.Empty;
                        RememberMePassphraseConfirm = string.Empty;
                        IsRememberMeOpen = true;
                    }, () => !IsRememberMeConfigured);
                }
                return _openRememberMeCommand;
            }
        }

        private ICommand _confirmRememberMeCommand;
        public ICommand ConfirmRememberMeCommand
        {
            get
            {
                if (_confirmRememberMeCommand == null)
                {
                    // Copies the first entry, which the can-execute check has required to be
                    // non-empty and equal to the second, then closes the disclosure. Setting
                    // IsRememberMeConfigured also ticks the checkbox through its notifications.
                    _confirmRememberMeCommand = new DelegateCommand(() =>
                    {
                        _convenientPassphrase = _rememberMePassphrase;
                        OnPropertyChanged("ConvenientPassphrase");
                        IsRememberMeConfigured = true;
                        IsRememberMeOpen = false;
                    },
                    () => _rememberMePassphrase.Length > 0 && _rememberMePassphrase == _rememberMePassphraseConfirm);
                }
                return _confirmRememberMeCommand;
            }
        }

        private ICommand _cancelRememberMeCommand;
        public ICommand CancelRememberMeCommand
        {
            get
            {
                if (_cancelRememberMeCommand == null)
                {
                    _cancelRememberMeCommand = new DelegateCommand(() =>
                    {
                        RememberMePassphrase = string.Empty;
                        RememberMePassphraseConfirm = string.Empty;
                        // Cancelling does not touch _convenientPassphrase or
                        // IsRememberMeConfigured.
                        IsRememberMeOpen = false;
                        // unticks the checkbox — the user declined to remember
                        OnPropertyChanged("IsRememberMeChecked");
                    });
                }
                return _cancelRememberMeCommand;
            }
        }

        private ICommand _confirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                if (_confirmCommand == null)
                {
                    // The callback is used directly as the action. Its guard, IsConfirmable, is
                    // re-queried by the two acknowledgment setters.
                    _confirmCommand = new DelegateCommand(_onConfirmed, () => IsConfirmable);
                }
                return _confirmCommand;
            }
        }

        private string KeyAsBase64()
        {
            // Each call encodes the array as it is now, so the copy and QR commands each build
            // their own string. After Dispose they would encode zeroes.
            return Convert.ToBase64String(_privateKey);
        }

        private void ShowToast(string message)
        {
            ToastMessage = message;
            // Each toast restarts the lifetime, so a newer message replaces both the older text
            // and its deadline.
            _toastExpiresUtc = DateTime.UtcNow.Add(DefaultToastLifetime);
        }

        /// <summary>
        /// Zeroizes the private key byte array. Best-effort memory hygiene
        /// only: the GC may already have moved or copied the array, and any
        /// other copy handed out (e.g. the Base64 string built by
        /// KeyAsBase64()) is not affected.
        /// </summary>
        public void Dispose()
        {
            if (_privateKey != null)
            {
                // Array.Clear sets every byte to zero in place, so any holder of the same array
                // reference sees zeros afterwards.
                Array.Clear(_privateKey, 0, _privateKey.Length);
            }
        }
    }

    /// <summary>
    /// File contents and writing for the "Save to file" action.
    /// </summary>
    public static class PrimeKeyFileEnvelope
    {
        /// <summary>
        /// Given to the sink as the suggested name in the save prompt.
        /// </summary>
        public const string DefaultFileName = "ultrasafe-recovery.key";
        public const string Title = "UltraSafe Max — Recovery Key";

        /// <summary>
        /// A short header for context plus the Base64-encoded key itself.
        /// </summary>
        public static string Build(byte[] privateKey, string accountEmail, DateTime generatedUtc)
        {
            if (privateKey == null)
            {
                throw new ArgumentNullException("privateKey");
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendLine(Title);
            builder.AppendLine("Algorithm: P-256");
            builder.AppendLine("Account: " + accountEmail);
            // The invariant culture and a literal Z keep the timestamp format the same on any
            // machine, e.g. 2:05 PM UTC prints as T14:05:00Z.
            builder.AppendLine("Generated: " + generatedUtc.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture));
            // This blank line separates the header from the key, and TryParse relies on it to find
            // the body.
            builder.AppendLine();
            builder.AppendLine(Convert.ToBase64String(privateKey));
            return builder.ToString();
        }

        /// <summary>
        /// Writes the envelope to disk as UTF-8 without a byte order mark.
        /// A failed write is not swallowed here.
        /// </summary>
        public static void WriteToFile(string path, byte[] privateKey, string accountEmail, DateTime generatedUtc)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // File.WriteAllText creates the file, or overwrites an existing one, at path.
            System.IO.File.WriteAllText(path, Build(privateKey, accountEmail, generatedUtc), new System.Text.UTF8Encoding(false));
        }

        /// <summary>
        /// Extracts the Base64 key body from an envelope's text — everything
        /// after the first blank line, trimmed, or the whole text when there
        /// is no blank line. Returns false only when there's no body at all;
        /// it does not validate the Base64 content itself.
        /// </summary>
        public static bool TryParse(string fileText, out string base64Body)
        {
            base64Body = null;
            if (string.IsNullOrWhiteSpace(fileText))
            {
                return false;
            }
            // Line endings are unified first, so a file with CRLF endings still contains the \n\n
            // blank-line marker.
            string normalized = fileText.Replace("\r\n", "\n").Replace("\r", "\n");
            // A count of 2 splits only at the first blank line, so any later blank lines stay
            // inside the body.
            string[] split = normalized.Split(new[] { "\n\n" }, 2, StringSplitOptions.None);
            // Example: "Title\nAccount: x\n\nAAAA\n" splits into "Title\nAccount: x" and "AAAA\n",
            // and trimming yields "AAAA".
            string body = (split.Length == 2 ? split[1] : normalized).Trim();
            // Text whose part after the blank line is only whitespace fails here.
            if (body.Length == 0)
            {
                return false;
            }
            base64Body = body;
            return true;
        }
    }
}

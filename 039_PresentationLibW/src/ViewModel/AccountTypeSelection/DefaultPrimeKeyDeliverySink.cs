using System;
using Microsoft.Win32;
using Clipboard = System.Windows.Clipboard;
using DispatcherTimer = System.Windows.Threading.DispatcherTimer;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Default WPF-backed <see cref="IPrimeKeyDeliverySink"/>. Each operation surfaces real OS
    /// affordances: clipboard with timed auto-clear, file save dialog, printing through
    /// <see cref="RecoveryPhrasePrinter"/> and QR rendering through
    /// <see cref="RecoveryQrCodeRenderer"/>. Each call is a thin shim - the heavy lifting lives in
    /// the dedicated helper types.
    /// </summary>
    public sealed class DefaultPrimeKeyDeliverySink : IPrimeKeyDeliverySink
    {
        /// <inheritdoc />
        public void CopyToClipboard(string text, TimeSpan autoClearAfter)
        {
            // Null or empty text is ignored and no timer is started.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            Clipboard.SetText(text);

            // Auto-clear after the caller-supplied TTL. The clipboard may have changed by then
            // (user copied something else); we only wipe it if our exact payload is still on top.
            var timer = new DispatcherTimer { Interval = autoClearAfter };
            // The DispatcherTimer ticks on the calling thread's dispatcher, so this call belongs
            // on the UI thread. The captured text stays in memory until the tick.
            timer.Tick += (_, __) =>
            {
                // Stopped on the first tick, so the clear runs at most once.
                timer.Stop();
                try
                {
                    if (Clipboard.ContainsText() && Clipboard.GetText() == text)
                    {
                        Clipboard.Clear();
                    }
                }
                catch
                {
                    // Clipboard access can throw if another process owns it exclusively;
                    // this is a best-effort cleanup.
                }
            };
            timer.Start();
        }

        /// <inheritdoc />
        public string PromptForSavePath(string defaultFileName)
        {
            // OverwritePrompt asks before replacing an existing file. DefaultExt appends .key when
            // the typed name has no extension.
            var dialog = new SaveFileDialog
            {
                FileName = defaultFileName,
                DefaultExt = ".key",
                Filter = "Recovery Key (*.key)|*.key|All files (*.*)|*.*",
                OverwritePrompt = true
            };

            var accepted = dialog.ShowDialog();
            // ShowDialog returns bool?. Cancel or close gives false, reported as null to mean that
            // no path was chosen.
            return accepted == true ? dialog.FileName : null;
        }

        /// <inheritdoc />
        public bool PrintRecoveryPhrase(string[] phrase, string accountEmail)
        {
            var printer = new RecoveryPhrasePrinter();
            // Returns the printer's own result with no fallback.
            return printer.Print(phrase, accountEmail, null);
        }

        /// <inheritdoc />
        public System.Windows.Media.Imaging.BitmapSource RenderQrCode(string text)
        {
            var renderer = new RecoveryQrCodeRenderer();
            return renderer.Render(text, 8, 4);
        }
    }
}

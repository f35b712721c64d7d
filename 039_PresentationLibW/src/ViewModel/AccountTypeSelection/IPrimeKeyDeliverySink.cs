using System;
using System.Windows.Media.Imaging;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Abstraction over the key delivery mechanisms (clipboard, print,
    /// external file) plus the QR rasteriser.
    /// </summary>
    public interface IPrimeKeyDeliverySink
    {
        /// <summary>
        /// Places text on the system clipboard and schedules it to be wiped
        /// after autoClearAfter.
        /// </summary>
        void CopyToClipboard(string text, TimeSpan autoClearAfter);

        /// <summary>
        /// Asks the user for a save path, offering a default filename.
        /// </summary>
        string PromptForSavePath(string defaultFileName);

        /// <summary>
        /// Sends the recovery phrase to the printer.
        /// </summary>
        bool PrintRecoveryPhrase(string[] phrase, string accountEmail);

        /// <summary>
        /// Rasterises text to a BitmapSource as a QR code.
        /// </summary>
        BitmapSource RenderQrCode(string text);
    }
}

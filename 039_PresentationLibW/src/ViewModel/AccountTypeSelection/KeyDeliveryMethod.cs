/*
 * Names four ways to deliver a key: clipboard, print, mnemonic, file.
 */
namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    public enum KeyDeliveryMethod
    {
        Clipboard,
        Print,
        Mnemonic,
        File,
    }
}

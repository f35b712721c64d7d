using System.Linq;
using NBitcoin;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// The official BIP-39 English word list (2048 words, in index order), taken from NBitcoin.
    /// </summary>
    public static class Bip39EnglishWordList
    {
        private static string[] _words;

        public static string[] Words => _words ?? (_words = Wordlist.English.GetWords().ToArray());
    }
}

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// One word of the recovery phrase as shown in the key delivery columns, with its number
    /// (1-based) in the phrase.
    /// </summary>
    public sealed class RecoveryPhraseWordViewModel
    {
        public RecoveryPhraseWordViewModel(int number, string word)
        {
            Number = number;
            Word = word;
        }

        public int Number { get; }

        public string Word { get; }
    }
}

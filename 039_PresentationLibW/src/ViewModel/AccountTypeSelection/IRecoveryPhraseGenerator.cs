/*
 * Builds word phrases from a secret string or entropy bytes, and decodes phrases back.
 */
namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    public interface IRecoveryPhraseGenerator
    {
        string[] GeneratePhrase(string encKeySecret);

        string[] GeneratePhrase(byte[] entropy);

        bool TryDecodePhrase(string[] words, out byte[] entropy);
    }
}

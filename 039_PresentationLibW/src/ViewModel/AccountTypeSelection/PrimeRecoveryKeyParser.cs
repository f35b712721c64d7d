using System;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Reads a Prime private key typed or pasted by the user: either the recovery phrase (the
    /// words that <see cref="IRecoveryPhraseGenerator.GeneratePhrase(byte[])"/> made from the key)
    /// or the key itself in Base64, as the key delivery step copies and shows it.
    /// </summary>
    public static class PrimeRecoveryKeyParser
    {
        /// <summary>Length of a P-256 private key.</summary>
        private const int PrivateKeyBytes = 32;

        public static bool TryParse(string input, IRecoveryPhraseGenerator phraseGenerator, out byte[] privateKey)
        {
            privateKey = null;
            if (string.IsNullOrWhiteSpace(input))
                return false;

            var words = input.Split(new[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 1)
            {
                if (phraseGenerator == null || !phraseGenerator.TryDecodePhrase(words, out var entropy))
                    return false;
                if (entropy.Length != PrivateKeyBytes)
                {
                    Array.Clear(entropy, 0, entropy.Length);
                    return false;
                }
                privateKey = entropy;
                return true;
            }

            byte[] decoded;
            try
            {
                decoded = Convert.FromBase64String(words[0]);
            }
            catch (FormatException)
            {
                return false;
            }

            if (decoded.Length != PrivateKeyBytes)
            {
                Array.Clear(decoded, 0, decoded.Length);
                return false;
            }

            privateKey = decoded;
            return true;
        }
    }
}

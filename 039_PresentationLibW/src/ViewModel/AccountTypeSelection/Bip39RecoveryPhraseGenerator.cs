/*
 * Turns entropy into BIP-39 English mnemonic words, and decodes words back into checked entropy.
 * The string overload hashes a secret down to 24 bytes and passes them to the byte overload. That
 * overload appends SHA-256 checksum bits, lays every bit out most-significant first, and reads 11
 * bits per word. TryDecodePhrase runs the same layout in reverse and returns the entropy only when
 * the recomputed checksum bits agree. Both directions depend on the shared 2048-entry list and on
 * ComputeChecksum.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Default <see cref="IRecoveryPhraseGenerator"/>: maps the first 24 bytes of
    /// SHA256(encKeySecret) onto the official BIP-39 English word list.
    ///
    /// Algorithm:
    ///   1. digest = SHA256(utf8(encKeySecret))                        (32 bytes)
    ///   2. take the first 24 bytes                                    (192 bits of entropy)
    ///   3. checksum = first 6 bits of SHA256(entropy)
    ///   4. concatenate entropy + checksum                             (198 bits)
    ///   5. split into 18 chunks of 11 bits                            (BIP-39 word index)
    ///   6. map each chunk into the 2048-word English list
    ///
    /// Deterministic: the same encKeySecret always yields the same words.
    /// </summary>
    public sealed class Bip39RecoveryPhraseGenerator : IRecoveryPhraseGenerator
    {
        private const int LegacyEntropyBytes = 24;
        private const int BitsPerWord = 11;

        /// <inheritdoc />
        public string[] GeneratePhrase(string encKeySecret)
        {
            // Whitespace-only secrets are rejected along with null and empty ones, all through
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(encKeySecret))
            {
                throw new ArgumentNullException(nameof(encKeySecret));
            }

            var entropy = new byte[LegacyEntropyBytes];
            using (var sha = SHA256.Create())
            {
                var digest = sha.ComputeHash(Encoding.UTF8.GetBytes(encKeySecret));
                // Keeps bytes 0-23 of the 32-byte digest, so the byte overload always receives a
                // 24-byte array from this path.
                Array.Copy(digest, entropy, entropy.Length);
            }

            return this.GeneratePhrase(entropy);
        }

        /// <inheritdoc />
        public string[] GeneratePhrase(byte[] entropy)
        {
            if (entropy == null)
            {
                throw new ArgumentNullException(nameof(entropy));
            }

            if (!IsValidEntropySize(entropy.Length))
            {
                throw new ArgumentException(
                    $"BIP-39 entropy must be 16, 20, 24, 28 or 32 bytes; got {entropy.Length}.",
                    nameof(entropy));
            }

            // The checksum is one bit per 32 entropy bits, and the sum is a multiple of 11. For
            // example, 16 bytes give 128 + 4 = 132 bits, which is 12 words, and 32 bytes give 256
            // + 8 = 264 bits, which is 24 words.
            var totalBits = entropy.Length * 8;
            var checksumBits = totalBits / 32;
            var wordCount = (totalBits + checksumBits) / BitsPerWord;

            var wordList = Bip39EnglishWordList.Words;
            // An 11-bit value ranges from 0 to 2047, so the lookup only lines up with a list of
            // exactly 2048 entries.
            if (wordList.Length != 2048)
            {
                throw new InvalidOperationException(
                    "BIP-39 English word list must contain exactly 2048 words.");
            }

            var checksum = ComputeChecksum(entropy);
            var bits = BuildEntropyAndChecksumBits(entropy, checksum, checksumBits, wordCount);

            var phrase = new string[wordCount];
            for (var wordIndex = 0; wordIndex < wordCount; wordIndex++)
            {
                var value = 0;
                for (var bit = 0; bit < BitsPerWord; bit++)
                {
                    // Shifts the bits in most-significant first; for example, bits 00000000101
                    // give index 5.
                    value = (value << 1) | bits[(wordIndex * BitsPerWord) + bit];
                }

                phrase[wordIndex] = wordList[value];
            }

            return phrase;
        }

        /// <inheritdoc />
        public bool TryDecodePhrase(string[] words, out byte[] entropy)
        {
            entropy = null;

            if (words == null || words.Length == 0)
            {
                return false;
            }

            if (!IsValidWordCount(words.Length))
            {
                return false;
            }

            var wordList = Bip39EnglishWordList.Words;
            if (wordList.Length != 2048)
            {
                return false;
            }

            // The case-insensitive lookup lets typed words in any letter case decode.
            var indexByWord = new Dictionary<string, int>(wordList.Length, StringComparer.OrdinalIgnoreCase);
            for (var index = 0; index < wordList.Length; index++)
            {
                indexByWord[wordList[index]] = index;
            }

            var totalBits = words.Length * BitsPerWord;
            // Inverts totalBits = entropyBits × 33/32. For example, 12 words are 132 bits, giving
            // 128 entropy bits and 4 checksum bits, and 24 words give 256 and 8.
            var entropyBits = (totalBits * 32) / 33;
            if (entropyBits % 8 != 0)
            {
                return false;
            }

            var checksumBits = totalBits - entropyBits;
            var entropyBytes = entropyBits / 8;
            if (!IsValidEntropySize(entropyBytes))
            {
                return false;
            }

            var allBits = new int[totalBits];
            try
            {
                var offset = 0;
                for (var i = 0; i < words.Length; i++)
                {
                    // A null entry becomes empty and surrounding spaces are dropped; any word not
                    // in the list ends decoding with false.
                    var word = (words[i] ?? string.Empty).Trim();
                    if (!indexByWord.TryGetValue(word, out var wordIndex))
                    {
                        return false;
                    }

                    for (var bit = BitsPerWord - 1; bit >= 0; bit--)
                    {
                        allBits[offset++] = (wordIndex >> bit) & 1;
                    }
                }

                var entropyBuffer = new byte[entropyBytes];
                for (var i = 0; i < entropyBits; i++)
                {
                    if (allBits[i] != 0)
                    {
                        // Puts bit i into byte i/8 at position 7 - (i mod 8), the same
                        // most-significant-first order the encoder uses.
                        entropyBuffer[i >> 3] |= (byte)(1 << (7 - (i & 7)));
                    }
                }

                var checksum = ComputeChecksum(entropyBuffer);
                for (var i = 0; i < checksumBits; i++)
                {
                    var actual = allBits[entropyBits + i];
                    // There are at most 8 checksum bits, so all of them come from the top of the
                    // first hash byte.
                    var expected = (checksum[0] >> (7 - i)) & 1;
                    if (actual != expected)
                    {
                        // The rejected entropy is wiped, and the out value stays null.
                        Array.Clear(entropyBuffer, 0, entropyBuffer.Length);
                        return false;
                    }
                }

                entropy = entropyBuffer;
                return true;
            }
            finally
            {
                // Runs on every exit, including the early false for an unknown word.
                Array.Clear(allBits, 0, allBits.Length);
            }
        }

        private static bool IsValidWordCount(int count)
        {
            // Accepts only the standard BIP-39 phrase lengths; the last case is the 24-word count,
            // which shares that constant's value.
            return count == 12 || count == 15 || count == 18 || count == 21 || count == LegacyEntropyBytes;
        }

        private static bool IsValidEntropySize(int byteLength)
        {
            return byteLength == 16 || byteLength == 20 || byteLength == LegacyEntropyBytes || byteLength == 28
                || byteLength == 32;
        }

        /// <summary>
        /// Returns the full 32-byte digest; both callers read only its first byte.
        /// </summary>
        private static byte[] ComputeChecksum(IReadOnlyList<byte> entropy)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(ToByteArray(entropy));
            }
        }

        private static int[] BuildEntropyAndChecksumBits(
            IReadOnlyList<byte> entropy,
            IReadOnlyList<byte> checksum,
            int checksumBits,
            int wordCount)
        {
            // For valid sizes, wordCount × 11 equals the entropy bits plus the checksum bits
            // exactly, so every slot gets filled.
            var bits = new int[wordCount * BitsPerWord];
            var offset = 0;
            for (var byteIndex = 0; byteIndex < entropy.Count; byteIndex++)
            {
                for (var bit = 7; bit >= 0; bit--)
                {
                    bits[offset++] = (entropy[byteIndex] >> bit) & 1;
                }
            }

            // Takes the top checksumBits bits of the first hash byte; with 6 checksum bits the
            // loop covers bits 7 down to 2.
            for (var bit = 7; bit > 7 - checksumBits; bit--)
            {
                bits[offset++] = (checksum[0] >> bit) & 1;
            }

            return bits;
        }

        private static byte[] ToByteArray(IReadOnlyList<byte> source)
        {
            // Copies into a plain array because ComputeHash takes a byte[].
            var result = new byte[source.Count];
            for (var i = 0; i < source.Count; i++)
            {
                result[i] = source[i];
            }

            return result;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Owns the 24 BIP-39 entry slots of the Ultra Safe Prime import view, plus the
    /// paste-distribution and clear-all actions. The owner is notified through the
    /// <c>onPhraseChanged</c> callback on every change.
    /// </summary>
    public sealed class Bip39PhraseInputViewModel : NotificationObject
    {
        /// <summary>
        /// Slot count is fixed. DistributePaste and Clear always touch exactly this many slots, and
        /// pasted words beyond it are dropped.
        /// </summary>
        public const int WordCount = 24;
        private const int HalfLength = WordCount / 2;

        private readonly Action<string> _onPhraseChanged;
        private readonly ObservableCollection<Bip39WordEntryViewModel> _words;

        public Bip39PhraseInputViewModel(Action<string> onPhraseChanged)
        {
            _onPhraseChanged = onPhraseChanged ?? throw new ArgumentNullException(nameof(onPhraseChanged));
            _words = new ObservableCollection<Bip39WordEntryViewModel>();
            for (var index = 1; index <= WordCount; index++)
            {
                // Slot numbers are 1-based for display while _words is 0-based, so _words[i] shows
                // number i + 1.
                _words.Add(new Bip39WordEntryViewModel(index, OnSlotChanged));
            }
        }

        /// <summary>All 24 slots in order.</summary>
        public IReadOnlyList<Bip39WordEntryViewModel> Words => _words;

        /// <summary>First 12 slots - bound to the left column.</summary>
        public IEnumerable<Bip39WordEntryViewModel> FirstHalf => _words.Take(HalfLength);

        /// <summary>Remaining 12 slots - bound to the right column.</summary>
        public IEnumerable<Bip39WordEntryViewModel> SecondHalf => _words.Skip(HalfLength);

        /// <summary>
        /// Space-joined phrase built from the current slot values, trimmed and lower-cased.
        /// May contain empty slots if the user has not finished typing.
        /// </summary>
        public string JoinedPhrase
        {
            get
            {
                var joined = new string[WordCount];
                for (var index = 0; index < WordCount; index++)
                {
                    // Empty slots keep their position, so an unfinished grid yields runs of
                    // spaces: slots "a", "", "c" join as "a  c".
                    joined[index] = (_words[index].Word ?? string.Empty).Trim().ToLowerInvariant();
                }

                return string.Join(" ", joined);
            }
        }

        /// <summary>
        /// Distributes <paramref name="pasted"/> across the slot grid. Splits on any
        /// whitespace; if at least two words arrive, fills the slots in order and clears
        /// the remaining ones; otherwise leaves the grid untouched.
        /// </summary>
        public void DistributePaste(string pasted)
        {
            if (string.IsNullOrWhiteSpace(pasted))
            {
                return;
            }

            // Tabs and line breaks also separate words, so a phrase pasted one word per line still
            // splits. Runs of separators yield no empty parts.
            var parts = pasted.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // A single word is treated as ordinary typing into one slot, not a paste, so the grid
            // is kept.
            if (parts.Length < 2)
            {
                return;
            }

            for (var index = 0; index < WordCount; index++)
            {
                // Each slot that actually changes invokes OnSlotChanged, so one paste can raise
                // onPhraseChanged up to 24 times. Slots past the pasted count are blanked.
                _words[index].SetWordSilently(index < parts.Length ? parts[index] : string.Empty);
            }
        }

        /// <summary>Clears every slot back to an empty word.</summary>
        public void Clear()
        {
            for (var index = 0; index < WordCount; index++)
            {
                _words[index].SetWordSilently(string.Empty);
            }
        }

        private void OnSlotChanged(Bip39WordEntryViewModel _)
        {
            // Raised before the callback so bindings and the owner see the same phrase.
            OnPropertyChanged(nameof(JoinedPhrase));
            _onPhraseChanged(JoinedPhrase);
        }
    }
}

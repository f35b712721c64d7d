using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// One slot of the BIP-39 phrase grid. Owns the typed word, the live autocomplete
    /// suggestions, and the open/invalid state for this slot only.
    /// </summary>
    public sealed class Bip39WordEntryViewModel : NotificationObject
    {
        /// <summary>
        /// Shared by all slots. Suggestions and validity are prefix matches against this list.
        /// </summary>
        private static readonly string[] _wordList = Bip39EnglishWordList.Words;

        private readonly Action<Bip39WordEntryViewModel> _onChanged;
        private string _word = string.Empty;
        private bool _isSuggestionsOpen;
        private bool _isInvalid;

        public Bip39WordEntryViewModel(int number, Action<Bip39WordEntryViewModel> onChanged)
        {
            Number = number;
            _onChanged = onChanged ?? throw new ArgumentNullException(nameof(onChanged));
            Suggestions = new ObservableCollection<string>();
        }

        /// <summary>1-based slot number shown next to the input.</summary>
        public int Number { get; }

        /// <summary>The word as typed by the user. Rebuilds suggestions on every change.</summary>
        public string Word
        {
            get => _word;
            set
            {
                // Unlike SetWordSilently, the setter keeps surrounding whitespace in Word.
                // RefreshSuggestions trims only for matching.
                var normalized = value ?? string.Empty;
                // The equality guard stops a binding that writes back the same text from
                // rebuilding suggestions and re-notifying the owner.
                if (_word == normalized)
                {
                    return;
                }

                _word = normalized;
                OnPropertyChanged(nameof(Word));
                RefreshSuggestions();
                // The owner is notified last, so IsInvalid is already current when the phrase
                // callback runs.
                _onChanged(this);
            }
        }

        /// <summary>Filtered, case-insensitive word suggestions for the current Word.</summary>
        public ObservableCollection<string> Suggestions { get; }

        public bool IsSuggestionsOpen
        {
            get => _isSuggestionsOpen;
            set
            {
                if (_isSuggestionsOpen == value)
                {
                    return;
                }

                _isSuggestionsOpen = value;
                OnPropertyChanged(nameof(IsSuggestionsOpen));
            }
        }

        /// <summary>True when the word is non-empty and no entry in the official list starts with it.</summary>
        public bool IsInvalid
        {
            get => _isInvalid;
            private set
            {
                if (_isInvalid == value)
                {
                    return;
                }

                _isInvalid = value;
                OnPropertyChanged(nameof(IsInvalid));
            }
        }

        /// <summary>Picks a suggestion: assigns it, closes the popup and re-validates.</summary>
        public void ApplySuggestion(string suggestion)
        {
            if (string.IsNullOrEmpty(suggestion))
            {
                return;
            }

            Word = suggestion; // fires RefreshSuggestions + _onChanged
            // Closed after the Word change, because RefreshSuggestions reopens the popup whenever
            // the chosen word still has matches.
            IsSuggestionsOpen = false;
        }

        /// <summary>
        /// Sets the word without rebuilding suggestions. Used by the phrase view-model when
        /// paste or clear distributes words across the grid.
        /// </summary>
        internal void SetWordSilently(string word)
        {
            // Trimmed, so words placed by paste never carry whitespace.
            var normalized = (word ?? string.Empty).Trim();
            if (_word == normalized)
            {
                return;
            }

            _word = normalized;
            OnPropertyChanged(nameof(Word));
            // Only validity is recomputed here; Suggestions and IsSuggestionsOpen keep their
            // previous state.
            RecomputeValidity();
            _onChanged(this);
        }

        private void RefreshSuggestions()
        {
            // Cleared first, so a word with no matches leaves an empty list.
            Suggestions.Clear();
            var typed = (_word ?? string.Empty).Trim();

            if (typed.Length == 0)
            {
                IsSuggestionsOpen = false;
                IsInvalid = false;
                return;
            }

            foreach (var word in _wordList)
            {
                if (word.StartsWith(typed, StringComparison.OrdinalIgnoreCase))
                {
                    Suggestions.Add(word);
                }
            }

            // Any prefix of a list word, such as "aba", counts as valid. IsInvalid flags only text
            // that no list word starts with.
            IsSuggestionsOpen = Suggestions.Count > 0;
            IsInvalid = Suggestions.Count == 0;
        }

        private void RecomputeValidity()
        {
            var typed = (_word ?? string.Empty).Trim();
            if (typed.Length == 0)
            {
                IsInvalid = false;
                return;
            }

            // Stops at the first hit, since only existence matters here, unlike
            // RefreshSuggestions, which collects every match.
            var matches = false;
            foreach (var word in _wordList)
            {
                if (word.StartsWith(typed, StringComparison.OrdinalIgnoreCase))
                {
                    matches = true;
                    break;
                }
            }

            IsInvalid = !matches;
        }
    }
}

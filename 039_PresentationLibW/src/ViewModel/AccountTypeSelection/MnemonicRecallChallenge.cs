using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Practices.Prism.ViewModel;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Picks <see cref="DefaultChallengeCount"/> distinct, randomly chosen words out of the
    /// generated phrase and exposes prompt-and-input pairs for the operator to retype. This is a
    /// deliberately light gate: it only proves that the operator did glance at the phrase.
    /// </summary>
    public sealed class MnemonicRecallChallenge : NotificationObject
    {
        public const int DefaultChallengeCount = 3;

        private readonly Entry[] _entries;

        private bool _isSatisfied;

        public MnemonicRecallChallenge(string[] phrase)
            : this(phrase, DefaultChallengeCount, RandomNumberGenerator.Create())
        {
        }

        public MnemonicRecallChallenge(string[] phrase, int challengeCount, RandomNumberGenerator rng)
        {
            if (phrase == null)
            {
                throw new ArgumentNullException(nameof(phrase));
            }

            if (rng == null)
            {
                throw new ArgumentNullException(nameof(rng));
            }

            // Capping at the phrase length lets PickDistinctIndices always finish. It also rejects
            // an empty phrase before any modulo by zero.
            if (challengeCount <= 0 || challengeCount > phrase.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(challengeCount));
            }

            var indices = PickDistinctIndices(phrase.Length, challengeCount, rng);
            // Sorted so prompts follow phrase order. WordNumber is the 1-based position.
            _entries = indices.OrderBy(i => i).Select(i => new Entry(this, i + 1, phrase[i])).ToArray();
            Entries = new ReadOnlyCollection<Entry>(_entries);
        }

        /// <summary>
        /// Sorted-by-position prompting entries. Each entry exposes the 1-based word number, the
        /// operator's input, and a flag that flips on once the input matches the expected word
        /// (case-insensitive, whitespace-trimmed).
        /// </summary>
        public IReadOnlyList<Entry> Entries { get; }

        /// <summary>
        /// True iff every entry currently matches its expected word. Recomputed on every
        /// <see cref="Entry.Entered"/> change.
        /// </summary>
        public bool IsSatisfied
        {
            get => _isSatisfied;
            private set
            {
                if (_isSatisfied == value)
                {
                    return;
                }

                _isSatisfied = value;
                OnPropertyChanged(nameof(IsSatisfied));
            }
        }

        private void Recheck()
        {
            // Entries always hold at least one item, so IsSatisfied turns true only once every
            // prompt has been answered.
            IsSatisfied = _entries.All(e => e.Matches);
        }

        private static int[] PickDistinctIndices(int range, int count, RandomNumberGenerator rng)
        {
            var picked = new HashSet<int>();
            var buffer = new byte[4];
            // Redraws until enough distinct positions are picked; repeat draws are absorbed by the
            // set. The same word at two positions counts as two picks.
            while (picked.Count < count)
            {
                rng.GetBytes(buffer);
                var raw = BitConverter.ToUInt32(buffer, 0);
                // Maps 32 random bits onto a position in 0..range-1.
                picked.Add((int)(raw % (uint)range));
            }

            return picked.ToArray();
        }

        public sealed class Entry : NotificationObject
        {
            private readonly MnemonicRecallChallenge _owner;
            private readonly string _expected;

            private string _entered;

            internal Entry(MnemonicRecallChallenge owner, int wordNumber, string expected)
            {
                _owner = owner;
                WordNumber = wordNumber;
                _expected = expected ?? string.Empty;
            }

            public int WordNumber { get; }

            public string Entered
            {
                get => _entered;
                set
                {
                    if (_entered == value)
                    {
                        return;
                    }

                    _entered = value;
                    OnPropertyChanged(nameof(Entered));
                    OnPropertyChanged(nameof(Matches));
                    // Rechecked after each edit so IsSatisfied tracks the latest input.
                    _owner.Recheck();
                }
            }

            /// <summary>
            /// The input is trimmed but the expected word is not, and case is ignored. A null or
            /// empty input never matches, so a new entry starts unmatched.
            /// </summary>
            public bool Matches =>
                !string.IsNullOrEmpty(_entered)
                && string.Equals(_entered.Trim(), _expected, StringComparison.OrdinalIgnoreCase);
        }
    }
}

/*
 * A dictionary that holds at most CircleSize keys and drops the oldest-inserted one to make room.
 * A Dictionary stores the pairs and a Queue keeps their keys in insertion order. Both Add paths
 * dequeue the front key and remove it from the dictionary before inserting. The indexer's setter
 * changes an existing value without moving its key in the queue. Removing single keys is not
 * supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorbeVex.Client.Library
{
    public class CircularDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, ICollection<KeyValuePair<TKey, TValue>>, IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Example with circleSize 3: after adding A, B and C, adding D dequeues A and removes it,
        /// leaving B, C and D.
        /// </summary>
        public CircularDictionary(uint circleSize, IEqualityComparer<TKey> comparer = null)
        {
            this.CircleSize = circleSize;
            // The comparer decides key equality inside the dictionary only; the queue stores keys
            // and never compares them.
            dictionary = comparer == null ? new Dictionary<TKey, TValue>() : new Dictionary<TKey, TValue>(comparer);
            collection = dictionary;
            enumerable = dictionary;
            enumerator = dictionary;
        }

        public uint CircleSize { get; }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return enumerable.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return enumerator.GetEnumerator();
        }

        public void Clear()
        {
            this.dictionary.Clear();
            // Both are cleared together so the queue count keeps matching the stored keys.
            this.stack.Clear();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> keyPair)
        {
            // Eviction comes before the insert, so the dictionary holds at most CircleSize entries
            // after the add.
            if (this.stack.Count == this.CircleSize)
            {
                var key = this.stack.Dequeue();
                dictionary.Remove(key);
            }
            collection.Add(keyPair);
            stack.Enqueue(keyPair.Key);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Throws on every call; removing a pair from the dictionary alone would leave its key
            // in the queue.
            throw new MethodAccessException();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return collection.Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            collection.CopyTo(array, arrayIndex);
        }

        public int Count => dictionary.Count;

        /// <summary>
        /// Reports the non-generic IDictionary flag of the inner Dictionary, which is false.
        /// </summary>
        public bool IsReadOnly => ((IDictionary)dictionary).IsReadOnly;

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            if (this.stack.Count == this.CircleSize)
            {
                var thisKey = this.stack.Dequeue();
                dictionary.Remove(thisKey);
            }
            // A key already present makes Dictionary.Add throw ArgumentException, and the key is
            // then not enqueued.
            dictionary.Add(key, value);
            stack.Enqueue(key);
        }

        public bool Remove(TKey key)
        {
            throw new MethodAccessException();
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// The setter passes a new key to Add, so it is queued and evicted in turn like any other.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                return dictionary[key];
            }
            set
            {
                // Updating an existing key leaves its place in the eviction order unchanged.
                if (dictionary.ContainsKey(key))
                    dictionary[key] = value;
                else
                    Add(key, value);
            }
        }

        public ICollection<TKey> Keys => dictionary.Keys;

        public ICollection<TValue> Values => dictionary.Values;

        private readonly Dictionary<TKey, TValue> dictionary;
        private readonly ICollection<KeyValuePair<TKey, TValue>> collection;
        private readonly IEnumerable<KeyValuePair<TKey, TValue>> enumerable;
        private readonly IEnumerable enumerator;

        /// <summary>
        /// First-in first-out queue of keys; the front key is the oldest insertion and the next to
        /// be evicted.
        /// </summary>
        private readonly Queue<TKey> stack = new Queue<TKey>();
    }
}

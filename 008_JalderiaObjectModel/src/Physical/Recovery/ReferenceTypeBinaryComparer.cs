using System;
using System.Collections.Generic;

namespace Jalderia.ObjectModel.Physical.Recovery
{
    /// <summary>
    /// Equality comparer for reference types based on their serialized bytes.
    /// </summary>
    [Serializable]
    internal sealed class ReferenceTypeBinaryComparer<T> : IEqualityComparer<T>
        where T : class
    {
        /// <summary>
        /// Compares equality of two objects by their serialized bytes.
        /// </summary>
        /// <param name="x">The first object.</param>
        /// <param name="y">The second object.</param>
        /// <returns>True if equals; false otherwise.</returns>
        public bool Equals(T x, T y)
        {
            // This also covers both arguments being null, which count as equal.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            // Exactly one null argument is never equal to an object, so serialization is never
            // attempted on null here.
            if (x == null || y == null)
            {
                return false;
            }

            // Every comparison serializes both objects in full. T and every object it references
            // must be serializable, or BinaryFormatter throws.
            var xBytes = GetObjectBytes(x);
            var yBytes = GetObjectBytes(y);

            // Two objects are equal only when they serialize to the same length and the same bytes
            // in order.
            return System.Linq.Enumerable.SequenceEqual(xBytes, yBytes, new ReferenceTypeBinaryComparer());
        }

        /// <summary>
        /// Serializes object to bytes.
        /// </summary>
        /// <param name="obj">The object to be serialized.</param>
        /// <returns>Serialized object's bytes.</returns>
        private static byte[] GetObjectBytes(T obj)
        {
            // A new formatter and stream are created on each call, so calls share no state.
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            using (var stream = new System.IO.MemoryStream())
            {
                formatter.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Gets the hash code for current object.
        /// </summary>
        /// <param name="obj">Source object.</param>
        /// <returns>Object's hash code.</returns>
        public int GetHashCode(T obj)
        {
            // The hash is built from the same bytes that Equals compares, so objects that are
            // equal by bytes always hash the same.
            var objBytes = GetObjectBytes(obj);

            // Each step computes hash*31 + byte, starting from 17. For bytes {1, 2} this gives
            // (17*31+1)*31+2 = 16370. In the default unchecked context, long inputs wrap around
            // instead of throwing.
            return System.Linq.Enumerable.Aggregate(objBytes, 17, (hash, num) => hash = (hash * 31) + num);
        }
    }

#pragma warning restore 659

    /// <summary>
    /// Equality comparer for bytes.
    /// </summary>
    internal class ReferenceTypeBinaryComparer : IEqualityComparer<byte>
    {
        /// <summary>
        /// Compares equality of two bytes.
        /// </summary>
        /// <param name="x">The first byte.</param>
        /// <param name="y">The second byte.</param>
        /// <returns>True if equals; false otherwise.</returns>
        public bool Equals(byte x, byte y)
        {
            // Plain byte equality, used by SequenceEqual for each position.
            return x.Equals(y);
        }

        /// <summary>
        /// Gets the hash code for current byte.
        /// </summary>
        /// <param name="x">Source byte.</param>
        /// <returns>Byte's hash code.</returns>
        public int GetHashCode(byte x)
        {
            return x.GetHashCode();
        }
    }
}

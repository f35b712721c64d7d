using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalderia.Base.Storage.Hash
{
	[Serializable]
	public class Hash : IEquatable<Hash>
	{
		public HashAlgorithm Algorithm { get; private set; }
		/// <summary>
		/// Per-file hashes; their order matters for equality.
		/// </summary>
		public FileHash[] Value { get; private set; }

		public Hash(HashAlgorithm algorithm, FileHash[] value)
		{
			Algorithm = algorithm;
			Value = value;
		}

		public override bool Equals(object obj)
		{
			var other = obj as Hash;
			if (other == null) return false; //Both Will never be null, since in this case, we will not be inside Equals()
			return this.Equals(other);
		}

		public bool Equals(Hash other)
		{
			if (ReferenceEquals(this, other)) return true;

			// Equal per-file sequences make two hashes equal even when the algorithms differ.
			return (this.Algorithm == other.Algorithm) && ReferenceEquals(this.Value, other.Value)
				|| (this.Value != null && other.Value != null && this.Value.SequenceEqual(other.Value));
		}

		public override int GetHashCode()
		{
			// The algorithm is left out, since equal per-file sequences are equal regardless of it.
			if (Value == null) return 0;
			int hash = 17;
			foreach (var item in Value)
				hash = unchecked(hash * 31 + EqualityComparer<FileHash>.Default.GetHashCode(item));
			return hash;
		}
	}
}

using System;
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
	}
}

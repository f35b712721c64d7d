using System;

namespace Jalderia.Base.Encryption
{
	/// <summary>
	/// Represents encryption parameters.
	/// </summary>
	[Serializable]
	public abstract class EncryptionParams
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EncryptionParams"/> class.
		/// </summary>
		/// <param name="algorithm">The encryption algorithm name.</param>
		public EncryptionParams(EncryptionAlgorithm algorithm)
		{
			// The algorithm is fixed at construction; only the constructor sets it.
			Algorithm = algorithm;
		}

		/// <summary>
		/// Gets the encryption algorithm name.
		/// </summary>
		public EncryptionAlgorithm Algorithm { get; private set; }

		/// <summary>
		/// Two instances are equal when the algorithms match, whatever their concrete type. Derived
		/// classes add their own fields on top.
		/// </summary>
		public override bool Equals(object obj)
		{
			var e = obj as EncryptionParams;
			return e != null && Algorithm == e.Algorithm;
		}


		public override int GetHashCode()
		{
			// Consistent with Equals, which compares only the algorithm.
			return Algorithm.GetHashCode();
		}
	}
}

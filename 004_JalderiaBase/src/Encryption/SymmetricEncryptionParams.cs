using System;
namespace Jalderia.Base.Encryption
{
	/// <summary>
	/// Represents symmetric encryption parameters.
	/// </summary>
	[Serializable]
	public abstract class SymmetricEncryptionParams : EncryptionParams
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SymmetricEncryptionParams"/> class.
		/// </summary>
		/// <param name="algorithm">The encryption algorithm name.</param>
		/// <param name="keySize">The encryption key size.</param>
		public SymmetricEncryptionParams(EncryptionAlgorithm algorithm, int keySize) :
			base(algorithm)
		{
			// The key size is stored as given, without a range check; AES callers pass bits.
			KeySize = keySize;
		}

		/// <summary>
		/// Gets the encryption key size.
		/// </summary>
		public int KeySize { get; private set; }

		/// <summary>
		/// Returns a name for the encryption.
		/// </summary>
		public string Name
		{
			// For example, AES with a 256-bit key gives "AES-256".
			get { return string.Format("{0}-{1}", Algorithm, KeySize); }
		}

		/// <summary>
		/// Gets whether another object is equal to the current instance.
		/// </summary>
		/// <param name="obj">The object to compare to the current instance.</param>
		/// <returns><b>true</b> if the other object is equal to the current instance; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			// The base check rejects null and a different algorithm before the key sizes are
			// compared.
			if (!base.Equals(obj))
				return false;
			var e = obj as SymmetricEncryptionParams;
			// An object that is EncryptionParams but not symmetric is not equal, even when the
			// algorithm matches.
			return e != null && KeySize == e.KeySize;
		}

		/// <summary>
		/// Gets the hash code for the current instance.
		/// </summary>
		public override int GetHashCode()
		{
			// Equal instances have equal algorithm and key size, so the XOR of both hashes stays
			// consistent with Equals.
			return KeySize.GetHashCode() ^ base.GetHashCode();
		}
	}
}

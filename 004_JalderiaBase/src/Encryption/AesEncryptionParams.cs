using System;

namespace Jalderia.Base.Encryption
{
	/// <summary>
	/// Represents AES encryption parameters.
	/// </summary>
	[Serializable]
	public sealed class AesEncryptionParams : SymmetricEncryptionParams
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AesEncryptionParams"/> class with key size of 256 bits.
		/// </summary>
		public AesEncryptionParams() : this(256)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AesEncryptionParams"/> class specifying its key size *in bits*.
		/// </summary>
		/// <param name="keySize">The key size in bits.</param>
		public AesEncryptionParams(int keySize) :
			base(EncryptionAlgorithm.AES, keySize)
		{
		}
	}
}

/*
 * Encrypts and decrypts values with RSA and PKCS#1 v1.5 padding, carrying the ciphertext as Base64
 * text. Input longer than one block is cut into 110-byte chunks that each become a 128-byte
 * ciphertext block, and decryption splits on the same 128-byte boundaries and joins the results.
 * The header helpers read a string from transport headers, decrypt it, and trace and rethrow any
 * failure. The wrapper clears and disposes the provider it holds.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Remoting.Channels;
using System.Security.Cryptography;
using System.Text;

using Jalderia.Base.Errors;
using Jalderia.Base.Tracing;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.Common.Security
{
	public class RsaWrapper : IDisposable
	{
		public const int ModulusSize = 1024;
		/// <summary>
		/// False selects PKCS#1 v1.5 padding instead of OAEP in every Encrypt and Decrypt call.
		/// </summary>
		private const bool oaep = false;
		/// <summary>
		/// Plaintext chunk size, kept below what PKCS#1 v1.5 padding allows for a 128-byte modulus.
		/// </summary>
		private const int MaxSourceBytesLenght = 110;
		private readonly RSACryptoServiceProvider rsa;
		private readonly TraceSource traceSource;
		public readonly string publicKey;


		/// <summary>
		/// Ciphertext size of one block with a 1024-bit key; chunked decryption relies on every
		/// block having exactly this length.
		/// </summary>
		private const int EncryptedBlockLenght = 128;

		private bool disposed;


		public RsaWrapper(string publicKey, TraceSource traceSource) : this(publicKey, new RSACryptoServiceProvider(), traceSource)
		{
		}

		/// <summary>
		/// Loads the key from its XML form into the supplied provider; XML with only public
		/// parameters allows encryption but not decryption.
		/// </summary>
		public RsaWrapper(string publicKey, RSACryptoServiceProvider rsaProvider, TraceSource traceSource)
		{
			rsa = rsaProvider;
			rsa.FromXmlString(publicKey);
			this.traceSource = traceSource;
			this.publicKey = publicKey;
		}

		internal RsaWrapper(RSACryptoServiceProvider rsaProvider, TraceSource traceSource)
		{
			rsa = rsaProvider;
			this.traceSource = traceSource;
			this.publicKey = null;
		}

		internal string EncryptValue(string message)
		{
			// Null is treated as empty text and still goes through encryption, unlike a null byte
			// array below.
			if (message == null)
			{
				message = string.Empty;
			}
			return EncryptByteValue(System.Text.Encoding.UTF8.GetBytes(message));
		}

		internal string EncryptByteValue(byte[] plainBytes)
		{
			if (plainBytes == null)
			{
				return string.Empty;
			}
			byte[] cipherData;
			int plainTextByteLength = plainBytes.Length;
			if (plainTextByteLength > MaxSourceBytesLenght)
			{
				// Example: 250 bytes are cut at offsets 0, 110 and 220 into three chunks, giving
				// 384 ciphertext bytes, exactly the capacity (250 / 110 + 1) * 128.
				var output = new List<byte>((plainTextByteLength / MaxSourceBytesLenght + 1) * EncryptedBlockLenght);

				for (int i = 0; i < plainTextByteLength; i += MaxSourceBytesLenght)
				{
					output.AddRange(rsa.Encrypt(plainBytes.Skip(i).Take(MaxSourceBytesLenght).ToArray(), oaep));
				}
				cipherData = output.ToArray();
			}
			else
			{
				cipherData = rsa.Encrypt(plainBytes, oaep);
			}
			var value = Convert.ToBase64String(cipherData);
			return value;
		}

		internal byte[] DecryptByteValue(ITransportHeaders requestHeaders, string paramName)
		{
			try
			{
				return DecryptByteValue((string)requestHeaders[paramName]);
			}
			catch (Exception ex)
			{
				traceSource.TraceException(TraceEventType.Error, ex, "Error enciphering byte value from header {0}", paramName);
				throw;
			}
		}

		internal string DecryptValue(ITransportHeaders requestHeaders, string paramName)
		{
			try
			{
				return DecryptUtfValue((string)requestHeaders[paramName]);
			}
			catch (Exception ex)
			{
				traceSource.TraceException(TraceEventType.Error, ex, "Error enciphering value from header {0}", paramName);
				throw;
			}
		}

		internal T DecryptEnum<T>(ITransportHeaders requestHeaders, string paramName) where T : struct
		{
			try
			{
				var value = DecryptUtfValue((string)requestHeaders[paramName]);

				T result;
				// Parsing ignores case; a failed parse throws here, and the catch below traces
				// that exception again and rethrows it.
				if (Enum.TryParse(value, true, out result))
				{
					return result;
				}
				traceSource.TraceMessage(TraceEventType.Error, "Error parse enciphering value from header '{0}' to type '{1}', throw", paramName, typeof(T).FullName);
				throw new JalderiaException(JalderiaErrorId.JALDERIA_00049);
			}
			catch (Exception ex)
			{
				traceSource.TraceException(TraceEventType.Error, ex, "Error enciphering value from header {0}", paramName);
				throw;
			}
		}

		internal string DecryptUtfValue(string cipheredValue)
		{
			return Encoding.UTF8.GetString(DecryptByteValue(cipheredValue));
		}

		private byte[] DecryptByteValue(string cipheredValue)
		{
			var cipherBytes = Convert.FromBase64String(cipheredValue);

			byte[] plainData;
			int cipherLenght = cipherBytes.Length;
			// Example: 384 decoded bytes are split at 0, 128 and 256 and each block is decrypted
			// on its own; 128 bytes or fewer take one call.
			if (cipherLenght > EncryptedBlockLenght)
			{
				var output = new List<byte>((cipherLenght / EncryptedBlockLenght + 1) * MaxSourceBytesLenght);
				for (int i = 0; i < cipherLenght; i += EncryptedBlockLenght)
				{
					output.AddRange(rsa.Decrypt(cipherBytes.Skip(i).Take(EncryptedBlockLenght).ToArray(), oaep));
				}

				plainData = output.ToArray();
			}
			else
			{
				plainData = rsa.Decrypt(cipherBytes, oaep);
			}
			return plainData;
		}

		internal byte[] DecryptStringToByte(string cipheredValue)
		{
			var cipherBytes = Convert.FromBase64String(cipheredValue);

			// Decrypts as one block with no chunking, so it only fits ciphertext from a single
			// Encrypt call.
			var plainData = rsa.Decrypt(cipherBytes, oaep);

			return plainData;
		}

		internal string GetPublicKey()
		{
			// False exports only the public parameters.
			return rsa.ToXmlString(false);
		}

		#region Dispose

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		~RsaWrapper()
		{
			try
			{
				Dispose(false);
			}

			catch
			{
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Releases all resources used by the RsaWrapper class
		/// </summary>
		/// <param name="disposing">Disposing</param>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		private void Dispose(bool disposing)
		{
			// The flag makes a second Dispose, or the finalizer after Dispose, do nothing.
			if (!disposed)
			{
				if (rsa != null)
				{
					rsa.Clear();
					rsa.Dispose();
				}

				// Only an explicit Dispose suppresses the finalizer, since the provider has
				// already been released.
				if (disposing)
				{
					GC.SuppressFinalize(this);
				}

				disposed = true;
			}
		}

		private void CheckDisposed()
		{
			if (disposed)
			{
				throw new ObjectDisposedException("RsaWrapper");
			}
		}

		#endregion
	}
}

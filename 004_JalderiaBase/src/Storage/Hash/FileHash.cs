/*
 * Pairs a file name with the bytes of its SHA-256 hash and a check result. The static
 * CalculateHash overloads open a file or take a stream, hash it and wrap the result. Equality
 * compares the hash bytes, and UpdateResult records a CheckCode while reporting whether it
 * changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Jalderia.Base.Storage.Hash
{
	[Serializable]
	public class FileHash : IEquatable<FileHash>
	{
		/// <summary>
		/// Default buffer size for the FileStream opened by the path overload.
		/// </summary>
		private const int BufferSize = 80000; // see: http://msdn.microsoft.com/en-us/library/system.io.filestream.aspx

		/// <summary>
		/// The array is stored as given, not copied, so later changes by the caller show through
		/// Value.
		/// </summary>
		private readonly byte[] hashValue;

		public FileHash(string fileName, byte[] value)
		{
			this.FileName = fileName;

			hashValue = value;
		}

		public CheckCode CheckResult { get; private set; }

		public string FileName { get; private set; }

		public byte[] Value
		{
			get { return hashValue; }
		}

		public override bool Equals(object obj)
		{
			var other = obj as FileHash;
			if (other == null) return false; //Both Will never be null, since in this case, we will not be inside Equals()
			return this.Equals(other);
		}

		/// <summary>
		/// Uses the array content, so two hashes with equal bytes in different arrays
		/// hash the same.
		/// </summary>
		public override int GetHashCode()
		{
			if (hashValue == null) return 0;
			unchecked
			{
				int hash = 17;
				// Example: bytes {1,2} give (17*31+1)*31+2 = 16370.
				foreach (var b in hashValue) hash = hash * 31 + b;
				return hash;
			}
		}

		public bool Equals(FileHash other)
		{
			if (ReferenceEquals(this, other)) return true;

			// True when the names match and both refer to the same array, or when both arrays are
			// non-null and hold equal bytes, whatever the names.
			return string.Equals(FileName, other.FileName) && ReferenceEquals(this.Value, other.Value)
				|| (this.Value != null && other.Value != null && this.Value.SequenceEqual(other.Value));
		}

		/// <summary>
		/// The FileStream is disposed once hashing returns; FileName keeps only the name part of
		/// the path.
		/// </summary>
		public static FileHash CalculateHash(HashAlgorithm algorithm, string filePath, int bufferSize = FileHash.BufferSize)
		{
			using (var fileStream = new FileStream(
				filePath,
				FileMode.Open,
				FileAccess.Read,
				FileShare.Read,
				bufferSize)) // see: http://msdn.microsoft.com/en-us/library/system.io.filestream.aspx
			{
				return CalculateHash(algorithm, fileStream, Path.GetFileName(filePath));
			}
		}

		/// <summary>
		/// Hashes from the stream's current position to its end; only the SHA2 member is accepted,
		/// and it is computed with SHA-256.
		/// </summary>
		public static FileHash CalculateHash(HashAlgorithm algorithm, Stream stream, string fileName)
		{
			switch (algorithm)
			{
				case HashAlgorithm.SHA2:
					using (var cryptoProvider = System.Security.Cryptography.SHA256.Create())
						return new FileHash(fileName, cryptoProvider.ComputeHash(stream));
				default:
					throw new ArgumentException("Invalid hash algorithm.");
			}
		}

		/// <summary>
		/// Returns true only when the stored result changes; setting the same code twice returns
		/// true and then false.
		/// </summary>
		public bool UpdateResult(CheckCode checkResult)
		{
			if (this.CheckResult != checkResult)
			{
				this.CheckResult = checkResult;
				return true;
			}

			return false;
		}
	}
}

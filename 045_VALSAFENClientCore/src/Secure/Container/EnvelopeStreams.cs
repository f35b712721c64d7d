using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace VALSAFEN.Client.Core.Secure.Container
{
    /// <summary>
    /// Envelope layout shared by <see cref="EnvelopeWriteStream"/> and <see cref="EnvelopeReadStream"/>:
    /// [version][AlgId][data key wrapped for the recipient (the encapsulator's WrappedSize)], then chunks of
    /// [final flag][ciphertext length, 4 bytes little-endian][AES-GCM ciphertext + tag] under the data key. The
    /// nonce holds the chunk counter and the final flag, and the header is the AAD of every chunk, so reordered,
    /// dropped or cut-off chunks fail authentication.
    /// </summary>
    internal static class EnvelopeFormat
    {
        public const byte Version = 1;
        public const int ChunkSize = 64 * 1024;
        public const int TagBytes = 16;

        public static byte[] Seal(bool encrypt, byte[] dek, long counter, bool final, byte[] aad, byte[] input, int length)
        {
            var nonce = new byte[12];
            for (int i = 0; i < 8; i++)
                nonce[i] = (byte)(counter >> (56 - 8 * i));
            nonce[11] = final ? (byte)1 : (byte)0;

            var cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(encrypt, new AeadParameters(new KeyParameter(dek), TagBytes * 8, nonce, aad));
            var output = new byte[cipher.GetOutputSize(length)];
            int written = cipher.ProcessBytes(input, 0, length, output, 0);
            cipher.DoFinal(output, written);
            return output;
        }
    }

    /// <summary>Encrypts everything written to it for the recipient's public key; the last chunk is written on dispose.</summary>
    public sealed class EnvelopeWriteStream : Stream
    {
        readonly Stream _output;
        readonly bool _leaveOpen;
        readonly byte[] _dek = new byte[P256EciesEncapsulator.DekLength];
        readonly byte[] _header;
        readonly byte[] _buffer = new byte[EnvelopeFormat.ChunkSize];
        int _buffered;
        long _counter;
        bool _disposed;

        public EnvelopeWriteStream(Stream output, byte[] recipientPublicKey, IKeyEncapsulator encapsulator, bool leaveOpen = false)
        {
            if (output == null) throw new ArgumentNullException(nameof(output));
            if (recipientPublicKey == null) throw new ArgumentNullException(nameof(recipientPublicKey));
            if (encapsulator == null) throw new ArgumentNullException(nameof(encapsulator));

            _output = output;
            _leaveOpen = leaveOpen;
            using (var random = new RNGCryptoServiceProvider())
                random.GetBytes(_dek);

            var wrapped = encapsulator.Wrap(recipientPublicKey, _dek);
            _header = new byte[2 + wrapped.Length];
            _header[0] = EnvelopeFormat.Version;
            _header[1] = (byte)encapsulator.AlgId;
            Buffer.BlockCopy(wrapped, 0, _header, 2, wrapped.Length);
            _output.Write(_header, 0, _header.Length);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_disposed) throw new ObjectDisposedException(nameof(EnvelopeWriteStream));
            while (count > 0)
            {
                // A full buffer is only sealed once more data arrives, so the last chunk is always the final one.
                if (_buffered == _buffer.Length)
                    WriteChunk(false);

                int n = Math.Min(count, _buffer.Length - _buffered);
                Buffer.BlockCopy(buffer, offset, _buffer, _buffered, n);
                _buffered += n;
                offset += n;
                count -= n;
            }
        }

        void WriteChunk(bool final)
        {
            var ct = EnvelopeFormat.Seal(true, _dek, _counter++, final, _header, _buffer, _buffered);
            _output.WriteByte(final ? (byte)1 : (byte)0);
            _output.Write(BitConverter.GetBytes(ct.Length), 0, 4);
            _output.Write(ct, 0, ct.Length);
            _buffered = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                _disposed = true;
                WriteChunk(true);
                Array.Clear(_dek, 0, _dek.Length);
                Array.Clear(_buffer, 0, _buffer.Length);
                _output.Flush();
                if (!_leaveOpen)
                    _output.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void Flush() => _output.Flush();
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => !_disposed;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }

    /// <summary>
    /// Decrypts an envelope written by <see cref="EnvelopeWriteStream"/> with the recipient's private key. A wrong key,
    /// an unknown AlgId, tampering or a cut-off envelope throws <see cref="CryptographicException"/>.
    /// </summary>
    public sealed class EnvelopeReadStream : Stream
    {
        readonly Stream _input;
        readonly bool _leaveOpen;
        readonly byte[] _dek;
        readonly byte[] _header;
        byte[] _plain = new byte[0];
        int _position;
        long _counter;
        bool _finished;

        public EnvelopeReadStream(Stream input, byte[] recipientPrivateKey, IReadOnlyDictionary<AlgId, IKeyEncapsulator> registry, bool leaveOpen = false)
        {
            if (input == null) throw new ArgumentNullException(nameof(input));
            if (recipientPrivateKey == null) throw new ArgumentNullException(nameof(recipientPrivateKey));
            if (registry == null) throw new ArgumentNullException(nameof(registry));

            _input = input;
            _leaveOpen = leaveOpen;

            var start = ReadExactly(2);
            if (start[0] != EnvelopeFormat.Version)
                throw new CryptographicException($"Envelope has unsupported version 0x{start[0]:X2}.");
            if (!registry.TryGetValue((AlgId)start[1], out var encapsulator))
                throw new CryptographicException($"Envelope AlgId {start[1]} is not supported.");

            var wrapped = ReadExactly(encapsulator.WrappedSize);
            _dek = encapsulator.Unwrap(recipientPrivateKey, wrapped);
            _header = new byte[2 + wrapped.Length];
            Buffer.BlockCopy(start, 0, _header, 0, 2);
            Buffer.BlockCopy(wrapped, 0, _header, 2, wrapped.Length);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            while (_position == _plain.Length)
            {
                if (_finished)
                    return 0;
                ReadChunk();
            }

            int n = Math.Min(count, _plain.Length - _position);
            Buffer.BlockCopy(_plain, _position, buffer, offset, n);
            _position += n;
            return n;
        }

        void ReadChunk()
        {
            var head = ReadExactly(5);
            bool final = head[0] == 1;
            int length = BitConverter.ToInt32(head, 1);
            if (head[0] > 1 || length < EnvelopeFormat.TagBytes || length > EnvelopeFormat.ChunkSize + EnvelopeFormat.TagBytes)
                throw new CryptographicException("Envelope chunk header is damaged.");

            var ct = ReadExactly(length);
            try
            {
                _plain = EnvelopeFormat.Seal(false, _dek, _counter++, final, _header, ct, ct.Length);
            }
            catch (InvalidCipherTextException ex)
            {
                throw new CryptographicException("Envelope chunk failed authentication.", ex);
            }
            _position = 0;
            _finished = final;
        }

        byte[] ReadExactly(int count)
        {
            var data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = _input.Read(data, read, count - read);
                if (n == 0)
                    throw new CryptographicException("Envelope is cut off.");
                read += n;
            }
            return data;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_dek != null) Array.Clear(_dek, 0, _dek.Length);
                if (!_leaveOpen)
                    _input.Dispose();
            }
            base.Dispose(disposing);
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override void Flush() { }
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}

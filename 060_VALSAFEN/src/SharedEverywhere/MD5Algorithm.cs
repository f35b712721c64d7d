/*
 * Computes MD5 digests in managed code as a HashAlgorithm subclass. HashCore feeds data through
 * MD5Update, which collects it in the 64-byte buffer of InternalState and runs MD5Transform on
 * each full block; its four rounds update the chaining values A to D. HashFinal pads the message,
 * appends its 64-bit bit length and writes the 16-byte digest. Two flags enforce the order of
 * adding data, finalizing and reading Hash. Because MD5Final zeroes the state, Initialize must run
 * before an instance is reused. Clone and GetCurrentHash read an intermediate digest while the
 * original stays open.
 */
using System;
using System.Security.Cryptography;

namespace VALSAFEN.SharedEverywhere
{
    /// <summary>
    /// Implements the MD5 message-digest algorithm. MD5 is by default provided by the .NET
    /// Framework, but it is provided as a native API, which cannot be accessed when running
    /// under the Upgradeable Shared Cache service. This is a native version of the MD5 hashing
    /// algorithm thas is always available.
    /// </summary>
    public class MD5Algorithm : HashAlgorithm
    {
        #region Private Fields

        /// <summary>
        /// Source of the MD5 padding: a 0x80 byte followed by zeros. MD5Final feeds between 1 and
        /// 64 bytes of it.
        /// </summary>
        private static readonly byte[] Padding;
        /// <summary>
        /// Round constants live at indices 1 to 64. Index 0 is never set or read, because every
        /// round step uses T[k + 1].
        /// </summary>
        private static readonly uint[] T;

        /// <summary>
        /// Filled by MD5Final. HashFinal returns this array itself, so each finalization overwrites
        /// the bytes of the previous result.
        /// </summary>
        private readonly byte[] _digest = new byte[16]; // 128 bits
        private readonly InternalState _state = new InternalState();

        /// <summary>
        /// _hashCoreCalled is set once data arrives and _hashFinalCalled once finalization runs.
        /// HashCore refuses data after finalization and GetHash needs both flags, until Initialize
        /// clears them.
        /// </summary>
        private bool _hashCoreCalled;
        private bool _hashFinalCalled;

        #endregion

        #region Constructors

        static MD5Algorithm()
        {
            Padding = new byte[64];
            T = new uint[65]; // Table!

            Padding[0] = 0x80;

            // Build the table, which is the floor of 4294967296 * abs(sin(i)) for i = 1,2,... 64,
            // where i is in radians.
            for (int i = 1; i <= 64; i++)
            {
                // The product is positive, so the cast truncates it to the floor. The constant
                // needs a long literal because 2^32 exceeds uint.
                T[i] = (UInt32)(4294967296L * Math.Abs(Math.Sin(i))); // = 2^32
            }
        }

        /// <summary>
        /// Creates a new MD5 algorithm instance.
        /// </summary>
        public MD5Algorithm()
        {
            // Loads the start values into _state. _digest stays all zero until the first
            // HashFinal.
            InitializeVariables();
        }

        /// <summary>
        /// Private constructor for the Clone method. Clones an existing instance.
        /// </summary>
        /// <param name="reference">A reference object to the existing instance.</param>
        private MD5Algorithm(MD5Algorithm reference)
        {
            // Clone internal model
            _state = reference._state.Clone();

            // Copy digest
            Array.Copy(reference._digest, 0, _digest, 0, _digest.Length);

            // Copy flags
            _hashCoreCalled = reference._hashCoreCalled;
            _hashFinalCalled = reference._hashFinalCalled;
        }

        #endregion

        #region Public Properties

        #region Base class overridden members

        /// <inheritdoc />
        public override byte[] Hash => GetHash();

        /// <inheritdoc />
        public override int HashSize => _digest.Length * 8;

        #endregion

        #endregion

        #region Public Methods

        #region Base class overridden members

        /// <inheritdoc />
        public override void Initialize()
        {
            // Reinitialize primary variables
            InitializeVariables();
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes fields to start state.
        /// </summary>
        private void InitializeVariables()
        {
            // Reinitialize state
            _state.ReInit();

            // Reset flags
            _hashCoreCalled = false;
            _hashFinalCalled = false;
        }

        #region Base class overridden members

        /// <inheritdoc />
        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            // MD5Final has already zeroed the state, so more data is refused until Initialize
            // reloads it.
            if (_hashFinalCalled)
            {
                throw new CryptographicUnexpectedOperationException("Hash not valid for use in specified state.");
            }

            _hashCoreCalled = true;

            MD5Update(_state, array, (uint)ibStart, (uint)cbSize);
        }

        /// <inheritdoc />
        protected override byte[] HashFinal()
        {
            _hashFinalCalled = true;

            // Pads, appends the length, writes 16 bytes into _digest and zeroes the working state.
            MD5Final(_digest, _state);

            return _digest;
        }

        /// <summary>
        /// Prepares the hash codes.
        /// </summary>
        private byte[] GetHash()
        {
            // Mono's TransformFinalBlock re-initializes right after HashFinal and keeps the digest in
            // HashValue, which stays the hash until new data comes.
            if (!_hashCoreCalled && HashValue != null) return HashValue;

            // Reached when no data has gone in since the last reset and no earlier HashValue
            // exists.
            if (!_hashCoreCalled)
            {
                throw new CryptographicUnexpectedOperationException("Hash must be finalized before the hash value is retrieved.");
            }

            // Data went in but HashFinal has not run, so _digest would be stale or zero.
            if (!_hashFinalCalled)
            {
                throw new CryptographicUnexpectedOperationException("Hash must be finalized before the hash value is retrieved.");
            }

            return _digest;
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Clones and returns a new instance of the MD5 algorithm.
        /// </summary>
        /// <returns>A cloned instance of the 'MD5Algorithm' object.</returns>
        public MD5Algorithm Clone()
        {
            // Copies the state, the buffer, the digest and the flags, so the clone can be fed or
            // finalized without touching this instance.
            return new MD5Algorithm(this);
        }

        /// <summary>
        /// Gets the hash for the current algorithm stte, but keeps it open.
        /// </summary>
        /// <returns></returns>
        public byte[] GetCurrentHash()
        {
            // Clone algorithm state
            using var algorithm = Clone();
            // Finalizing the clone with no extra bytes pads and closes only the copy. This
            // instance keeps its state and can take more data.
            algorithm.TransformFinalBlock(new byte[0], 0, 0);
            var hash = algorithm._digest;
            // A fresh array keeps the result independent of the disposed clone.
            var digest = new byte[hash.Length];
            Array.Copy(hash, digest, hash.Length);
            return digest;
        }

        #endregion

        #region Static Methods and Functions

        /// <summary>
        /// Rotates the 32 bits left by n. The rounds only pass shifts from 4 to 23.
        /// </summary>
        private static uint RotateLeft(uint x, int n) => ((x << n) | (x >> (32 - n)));

        private static void MD5Update(InternalState state, byte[] input, uint inputIndex, uint inputLen)
        {
            // Bytes already waiting in the buffer: the bit count divided by 8, modulo 64.
            var index = (state.Count0 >> 3) & 0x3F;

            // Count1:Count0 form a 64-bit bit count. If adding inputLen*8 wraps Count0 below the
            // added amount, the carry goes into Count1.
            if ((state.Count0 += (inputLen << 3)) < inputLen << 3)
            {
                state.Count1++;
            }

            // Adds the top three bits of inputLen that the shift above lost. For example, inputLen
            // 0x20000000 adds 0 to Count0 and 1 here, that is 2^32 bits.
            state.Count1 += inputLen >> 29;

            // Free room in the buffer. If the input fills it, the buffer is completed and hashed,
            // then whole 64-byte blocks are hashed straight from the input. For example, with 10
            // bytes waiting and 100 new: 54 complete the buffer, no full block remains, and 46 are
            // kept from index 0.
            var rem = 64U - index;
            var i = 0U;

            if (inputLen >= rem)
            {
                Buffer.BlockCopy(input, (int)inputIndex, state.Buffer, (int)index, (int)rem);
                MD5Transform(state, state.Buffer, 0);
                i = rem;
                for (; i + 63 < inputLen; i += 64)
                {
                    MD5Transform(state, input, inputIndex + i);
                }
                index = 0;
            }

            // Stores the tail that does not fill a block. For zero-length input this copies
            // nothing.
            Buffer.BlockCopy(input, (int)(inputIndex + i), state.Buffer, (int)index, (int)(inputLen - i));
        }

        private static void MD5Final(byte[] digest, InternalState state)
        {
            byte[] bits = new byte[8];
            // The bit count is captured before padding, because the padding and length updates
            // below raise it.
            Encode(bits, new[] { state.Count0, state.Count1 });

            // Pad out to 56 mod 64
            uint index = (state.Count0 >> 3) & 0x3f;
            // Padding brings the buffered count to 56 modulo 64 and always adds at least the 0x80
            // byte. Index 55 gets 1 byte and index 56 gets 64, so the 8 length bytes end the final
            // block.
            uint rem = (index < 56) ? (56 - index) : (120 - index);
            MD5Update(state, Padding, 0, rem);

            // Append length (before padding)
            MD5Update(state, bits, 0, 8);

            // Store state in digest
            Encode(digest, new[] { state.A, state.B, state.C, state.D });

            // Zeroize all variables for security reasons.
            state.Clear();
        }

        /// <summary>
        /// First round.
        /// </summary>
        private static void Round1(ref uint a, ref uint b, ref uint c, ref uint d, uint[] x)
        {
            // Each step rotates a + F(b,c,d) + a message word + a constant and adds b, with the
            // roles cycling a, d, c, b. F takes bits of c where b is set and of d elsewhere;
            // message words run 0 to 15.
            a = b + RotateLeft(a + ((b & c) | (~b & d)) + x[0] + T[0 + 1], 7);
            d = a + RotateLeft(d + ((a & b) | (~a & c)) + x[1] + T[1 + 1], 12);
            c = d + RotateLeft(c + ((d & a) | (~d & b)) + x[2] + T[2 + 1], 17);
            b = c + RotateLeft(b + ((c & d) | (~c & a)) + x[3] + T[3 + 1], 22);

            a = b + RotateLeft(a + ((b & c) | (~b & d)) + x[4] + T[4 + 1], 7);
            d = a + RotateLeft(d + ((a & b) | (~a & c)) + x[5] + T[5 + 1], 12);
            c = d + RotateLeft(c + ((d & a) | (~d & b)) + x[6] + T[6 + 1], 17);
            b = c + RotateLeft(b + ((c & d) | (~c & a)) + x[7] + T[7 + 1], 22);

            a = b + RotateLeft(a + ((b & c) | (~b & d)) + x[8] + T[8 + 1], 7);
            d = a + RotateLeft(d + ((a & b) | (~a & c)) + x[9] + T[9 + 1], 12);
            c = d + RotateLeft(c + ((d & a) | (~d & b)) + x[10] + T[10 + 1], 17);
            b = c + RotateLeft(b + ((c & d) | (~c & a)) + x[11] + T[11 + 1], 22);

            a = b + RotateLeft(a + ((b & c) | (~b & d)) + x[12] + T[12 + 1], 7);
            d = a + RotateLeft(d + ((a & b) | (~a & c)) + x[13] + T[13 + 1], 12);
            c = d + RotateLeft(c + ((d & a) | (~d & b)) + x[14] + T[14 + 1], 17);
            b = c + RotateLeft(b + ((c & d) | (~c & a)) + x[15] + T[15 + 1], 22);
        }

        /// <summary>
        /// Second round.
        /// </summary>
        private static void Round2(ref uint a, ref uint b, ref uint c, ref uint d, uint[] x)
        {
            // Here d selects: bits come from b where d is set and from c elsewhere. Message words
            // start at 1 and advance by 5 modulo 16.
            a = b + RotateLeft(a + ((b & d) | (c & ~d)) + x[1] + T[16 + 1], 5);
            d = a + RotateLeft(d + ((a & c) | (b & ~c)) + x[6] + T[17 + 1], 9);
            c = d + RotateLeft(c + ((d & b) | (a & ~b)) + x[11] + T[18 + 1], 14);
            b = c + RotateLeft(b + ((c & a) | (d & ~a)) + x[0] + T[19 + 1], 20);

            a = b + RotateLeft(a + ((b & d) | (c & ~d)) + x[5] + T[20 + 1], 5);
            d = a + RotateLeft(d + ((a & c) | (b & ~c)) + x[10] + T[21 + 1], 9);
            c = d + RotateLeft(c + ((d & b) | (a & ~b)) + x[15] + T[22 + 1], 14);
            b = c + RotateLeft(b + ((c & a) | (d & ~a)) + x[4] + T[23 + 1], 20);

            a = b + RotateLeft(a + ((b & d) | (c & ~d)) + x[9] + T[24 + 1], 5);
            d = a + RotateLeft(d + ((a & c) | (b & ~c)) + x[14] + T[25 + 1], 9);
            c = d + RotateLeft(c + ((d & b) | (a & ~b)) + x[3] + T[26 + 1], 14);
            b = c + RotateLeft(b + ((c & a) | (d & ~a)) + x[8] + T[27 + 1], 20);

            a = b + RotateLeft(a + ((b & d) | (c & ~d)) + x[13] + T[28 + 1], 5);
            d = a + RotateLeft(d + ((a & c) | (b & ~c)) + x[2] + T[29 + 1], 9);
            c = d + RotateLeft(c + ((d & b) | (a & ~b)) + x[7] + T[30 + 1], 14);
            b = c + RotateLeft(b + ((c & a) | (d & ~a)) + x[12] + T[31 + 1], 20);
        }

        /// <summary>
        /// Third round.
        /// </summary>
        private static void Round3(ref uint a, ref uint b, ref uint c, ref uint d, uint[] x)
        {
            // Combines the three other registers with XOR. Message words start at 5 and advance by
            // 3 modulo 16.
            a = b + RotateLeft(a + (b ^ c ^ d) + x[5] + T[32 + 1], 4);
            d = a + RotateLeft(d + (a ^ b ^ c) + x[8] + T[33 + 1], 11);
            c = d + RotateLeft(c + (d ^ a ^ b) + x[11] + T[34 + 1], 16);
            b = c + RotateLeft(b + (c ^ d ^ a) + x[14] + T[35 + 1], 23);

            a = b + RotateLeft(a + (b ^ c ^ d) + x[1] + T[36 + 1], 4);
            d = a + RotateLeft(d + (a ^ b ^ c) + x[4] + T[37 + 1], 11);
            c = d + RotateLeft(c + (d ^ a ^ b) + x[7] + T[38 + 1], 16);
            b = c + RotateLeft(b + (c ^ d ^ a) + x[10] + T[39 + 1], 23);

            a = b + RotateLeft(a + (b ^ c ^ d) + x[13] + T[40 + 1], 4);
            d = a + RotateLeft(d + (a ^ b ^ c) + x[0] + T[41 + 1], 11);
            c = d + RotateLeft(c + (d ^ a ^ b) + x[3] + T[42 + 1], 16);
            b = c + RotateLeft(b + (c ^ d ^ a) + x[6] + T[43 + 1], 23);

            a = b + RotateLeft(a + (b ^ c ^ d) + x[9] + T[44 + 1], 4);
            d = a + RotateLeft(d + (a ^ b ^ c) + x[12] + T[45 + 1], 11);
            c = d + RotateLeft(c + (d ^ a ^ b) + x[15] + T[46 + 1], 16);
            b = c + RotateLeft(b + (c ^ d ^ a) + x[2] + T[47 + 1], 23);
        }

        /// <summary>
        /// Fourth round.
        /// </summary>
        private static void Round4(ref uint a, ref uint b, ref uint c, ref uint d, uint[] x)
        {
            // Uses c XOR (b OR NOT d). Message words start at 0 and advance by 7 modulo 16.
            a = b + RotateLeft(a + (c ^ (b | ~d)) + x[0] + T[48 + 1], 6);
            d = a + RotateLeft(d + (b ^ (a | ~c)) + x[7] + T[49 + 1], 10);
            c = d + RotateLeft(c + (a ^ (d | ~b)) + x[14] + T[50 + 1], 15);
            b = c + RotateLeft(b + (d ^ (c | ~a)) + x[5] + T[51 + 1], 21);

            a = b + RotateLeft(a + (c ^ (b | ~d)) + x[12] + T[52 + 1], 6);
            d = a + RotateLeft(d + (b ^ (a | ~c)) + x[3] + T[53 + 1], 10);
            c = d + RotateLeft(c + (a ^ (d | ~b)) + x[10] + T[54 + 1], 15);
            b = c + RotateLeft(b + (d ^ (c | ~a)) + x[1] + T[55 + 1], 21);

            a = b + RotateLeft(a + (c ^ (b | ~d)) + x[8] + T[56 + 1], 6);
            d = a + RotateLeft(d + (b ^ (a | ~c)) + x[15] + T[57 + 1], 10);
            c = d + RotateLeft(c + (a ^ (d | ~b)) + x[6] + T[58 + 1], 15);
            b = c + RotateLeft(b + (d ^ (c | ~a)) + x[13] + T[59 + 1], 21);

            a = b + RotateLeft(a + (c ^ (b | ~d)) + x[4] + T[60 + 1], 6);
            d = a + RotateLeft(d + (b ^ (a | ~c)) + x[11] + T[61 + 1], 10);
            c = d + RotateLeft(c + (a ^ (d | ~b)) + x[2] + T[62 + 1], 15);
            b = c + RotateLeft(b + (d ^ (c | ~a)) + x[9] + T[63 + 1], 21);
        }

        private static void MD5Transform(InternalState state, byte[] block, uint blockIndex)
        {
            // The rounds work on copies, which are then added into the state, so each block builds
            // on the chaining values left by the previous one.
            uint a = state.A, b = state.B, c = state.C, d = state.D;
            // Reads 64 bytes from blockIndex. Callers pass either the full internal buffer or an
            // offset with at least 64 input bytes left.
            uint[] x = Decode(block, blockIndex);

            Round1(ref a, ref b, ref c, ref d, x);
            Round2(ref a, ref b, ref c, ref d, x);
            Round3(ref a, ref b, ref c, ref d, x);
            Round4(ref a, ref b, ref c, ref d, x);

            state.A += a;
            state.B += b;
            state.C += c;
            state.D += d;

            // Zeroize sensitive information.
            Array.Clear(x, 0, x.Length);
        }

        /// <summary>
        /// Encodes input (uint) into output (byte). Assumes len Is A multiple Of 4.
        /// </summary>
        private static void Encode(byte[] output, uint[] input)
        {
            var length = input.Length;

            for (uint i = 0, j = 0; i < length; i++, j += 4)
            {
                // Little-endian, lowest byte first. The output needs four bytes per word: 8 for
                // the length and 16 for the digest.
                output[j] = (byte)(input[i] & 0xff);
                output[j + 1] = (byte)((input[i] >> 8) & 0xff);
                output[j + 2] = (byte)((input[i] >> 16) & 0xff);
                output[j + 3] = (byte)((input[i] >> 24) & 0xff);
            }
        }

        /// <summary>
        /// Decodes input (byte) into output (uint). Assumes len is a multiple Of 4.
        /// </summary>
        private static uint[] Decode(byte[] input, uint inputIndex)
        {
            var output = new uint[16];
            var length = output.Length;

            for (uint i = 0, j = inputIndex; i < length; i++, j += 4)
            {
                // Assembles each word little-endian, so bytes 01 02 03 04 give 0x04030201.
                output[i] = (uint)(input[j] | (input[j + 1] << 8) | (input[j + 2] << 16) | (input[j + 3] << 24));
            }

            return output;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Internal state.
        /// </summary>
        private sealed class InternalState
        {
            #region Public Properties

            /// <summary>
            /// A to D are the chaining values, Count0 and Count1 the low and high halves of the
            /// length in bits, and Buffer the partial block.
            /// </summary>
            public uint A { get; set; }
            public uint B { get; set; }
            public uint C { get; set; }
            public uint D { get; set; }
            public uint Count0 { get; set; }
            public uint Count1 { get; set; }
            public byte[] Buffer { get; }

            #endregion

            #region Constructors

            public InternalState()
            {
                Buffer = new byte[64];
            }


            #endregion

            #region Public Methods

            public void Clear()
            {
                Count0 = Count1 = 0;
                D = C = B = A = 0;
                // Runs after finalization, so nothing of the message remains until Initialize
                // reloads the start values.
                Array.Clear(Buffer, 0, Buffer.Length);
            }

            public InternalState Clone()
            {
                // The buffer is copied, so clone and original never share it.
                var state = new InternalState { A = A, B = B, C = C, D = D, Count0 = Count0, Count1 = Count1 };
                Array.Copy(Buffer, 0, state.Buffer, 0, state.Buffer.Length);
                return state;
            }

            public void ReInit()
            {
                // The buffer is not cleared. With the counts at zero, every byte is rewritten
                // before the next transform reads it.
                Count0 = Count1 = 0;

                // Load magic initialization constants.
                A = 0x67452301;
                B = 0xefcdab89;
                C = 0x98badcfe;
                D = 0x10325476;
            }


            #endregion
        }

        #endregion
    }
}

/*
 * Computes MD5 digests as a HashAlgorithm, either in one call or fed in pieces. HashCore passes
 * each chunk to hashCoreLocal, which counts the bits, keeps a partial block in the MD5Core buffer
 * and runs md5Core on each full 64-byte block; md5Core applies the four 16-step rounds FF, GG, HH
 * and II. HashFinal pads the data, appends the bit count, writes the 16-byte digest into _md5State
 * and wipes the core. Two flags make Hash readable only after data was fed and the hash was
 * finalised, and Initialize must be called before the instance is reused. GetCurrentHash finalises
 * a clone to get an intermediate digest without disturbing this instance.
 */
namespace VALSAFEN.SharedEverywhere;

#region using

using System;
using System.Diagnostics;
using System.Security.Cryptography;
using VALSAFEN.Core;

#endregion

public class MD5Algorithm : HashAlgorithm
{
    #region Static parameters

    /// <summary>Длины байтов блока данных.</summary>
    private const int BLOCKSTORAGE_LENGTH = 64;

    /// <summary>Длины байтов результативного массива.</summary>
    private const int RESULTBUFFER_LENGTH = 16;

    /// <summary>
    /// Source of the padding bytes appended during finalisation; padLen never exceeds 64, so a
    /// prefix of this one block is always enough.
    /// </summary>
    private static readonly byte[] DATABUFFER_PADDING = new byte[BLOCKSTORAGE_LENGTH];

    /// <summary>Таблица значений для быстрого доступа при вычислении MD5.</summary>
    private static readonly uint[] TableT = new uint[65];

    /// <summary>
    /// Fills the static tables once per process, before any instance hashes.
    /// </summary>
    static MD5Algorithm()
    {
        // Padding begins with a single set high bit; the remaining 63 bytes stay zero.
        DATABUFFER_PADDING[0] = 0x80;

        // TableT[i] is the whole part of 2^32 times |sin(i)| for i from 1 to 64. For i = 1, sin(1)
        // is about 0.84, so the entry is about 0.84 of 2^32 and still fits in a uint. Entry 0 is
        // never read.
        for(var i = 1;
            i <= 64;
            i++)
        {
            // ReSharper disable once PossibleLossOfFraction
            TableT[i] = (uint)(4_294_967_296d * Math.Abs(Math.Sin(i)));
        }
    }

    #endregion

    /// <summary>
    /// Holds the four chaining words, the 64-bit message length in bits and the partial block that
    /// is not yet processed.
    /// </summary>
    private readonly MD5Core _context = new();

    /// <summary>
    /// Receives the 16-byte digest from finalizeHashValue. Hash returns this array itself, not a
    /// copy.
    /// </summary>
    private readonly byte[] _md5State = new byte[RESULTBUFFER_LENGTH];
    /// <summary>
    /// Set by the first HashCore call; md5Final requires it, so some data, even zero bytes, must be
    /// fed before the digest can be read.
    /// </summary>
    private bool _initialised;
    /// <summary>
    /// Set by HashFinal; after that HashCore refuses more data until Initialize calls reset.
    /// </summary>
    private bool _finalised;

    /// <summary>Создание экземпляра <see cref="MD5Algorithm" />.</summary>
    public MD5Algorithm() =>
        reset();

    /// <summary>Copy constructor for internal use.</summary>
    /// <param name="instance">Instance the data to clone from.</param>
    private MD5Algorithm(MD5Algorithm instance)
    {
        // The core is cloned deeply, including its buffer, so the copy and the source can go on
        // hashing independently.
        _context = instance._context.Clone();
        Array.Copy(instance._md5State,
            0,
            _md5State,
            0,
            _md5State.Length);

        // Flags are copied too, so a clone of a finalised instance is also finalised.
        _initialised
            = instance._initialised;

        _finalised
            = instance._finalised;
    }

    /// <inheritdoc />
    public override byte[] Hash
        => md5Final();

    /// <inheritdoc />
    public override int HashSize => _md5State.Length * 8;

    /// <inheritdoc />
    public override void Initialize()
        => reset();

    /// <summary>Сброс параметров.</summary>
    private void reset()
    {
        // Loads the starting chaining words and zero counters; _md5State keeps the previous digest
        // until the next finalisation overwrites it.
        _context.Reset();
        _initialised = false;
        _finalised = false;
    }

    /// <inheritdoc />
    protected override void HashCore(byte[] array, int offset, int length)
    {
        // A finalised core has been zeroed, so hashing more data into it would give a meaningless
        // result.
        if(_finalised)
        {
            throw new CryptographicUnexpectedOperationException(Strings.HashFinishedCannotAddData);
        }

        _initialised = true;
        // Offset and length become uint because the block arithmetic in hashCoreLocal is unsigned.
        hashCoreLocal(_context, array, (uint)offset, (uint)length);
    }

    /// <inheritdoc />
    protected override byte[] HashFinal()
    {
        // Must be set before Hash is read, because md5Final throws unless both flags are true.
        _finalised = true;
        // Leaves the core zeroed, so the instance stays unusable for new data until Initialize.
        finalizeHashValue(_md5State, _context);

        var value = Hash;

        return value;
    }

    /// <summary>Internal function to check if the hash is not finalised.</summary>
    private byte[] md5Final()
    {
        // Reading Hash before any HashCore call fails here.
        if(!_initialised)
        {
            throw new CryptographicUnexpectedOperationException(Strings.HashNotStartedCannotGenerateHash);
        }

        if(!_finalised)
        {
            throw new CryptographicUnexpectedOperationException(Strings.HashNotStartedCannotGenerateHash);
        }

        var value = _md5State;
        return value;
    }

    /// <summary>Creates a duplicate of this class in its current state. Can be used to calculate intermediate hash
    /// values for a data block, without disturbing the current state.</summary>
    /// <returns>A new instance of <see cref="MD5Algorithm" /> that is identical to the current state of this
    ///     instance.
    /// </returns>
    public MD5Algorithm Clone()
    {
        var output = new MD5Algorithm(this);
        return output;
    }

    /// <summary>
    /// Returns the digest of everything fed so far while this instance keeps accepting data.
    /// </summary>
    public byte[] GetCurrentHash()
    {
        // The clone is disposed when the block ends, so only the copied bytes leave this method.
        using(var cloneInternal = Clone())
        {
            // Feeding zero bytes changes no data but sets the clone's _initialised flag, so
            // HashFinal can read Hash even when nothing was hashed yet.
            cloneInternal.HashCore([],
                0,
                0);

            // Padding and the length go into the clone's core only; this instance's counters and
            // buffer stay as they were.
            var internalHash = cloneInternal.HashFinal();

            // Copy the hash value to a new array because the hash is stored in the clone's internal state.
            // It should be fast as MD5 is fairly short (16 bytes).
            var returnHash = new byte[internalHash.Length];
            Array.Copy(internalHash,
                returnHash,
                internalHash.Length);

            return returnHash;
        }
    }

    #region Internal implementation details

    /// <summary>Performs a circular binary shift operation.</summary>
    /// <param name="valueToShift">The value to shift.</param>
    /// <param name="movement">The number of places to shift the value.</param>
    /// <returns>A value that consists of <paramref name="valueToShift" /> shifted <paramref name="movement" /> bits to
    ///     the
    ///     left
    /// </returns>
    private static uint circularShift(uint valueToShift, int movement)
        => (valueToShift << movement) | (valueToShift >> (32 - movement));

    /// <summary>Internal implementation of our hash core function.</summary>
    /// <param name="state">The primary state array.</param>
    /// <param name="array">The array to process.</param>
    /// <param name="offset">The offset to start processing.</param>
    /// <param name="length">The length to process.</param>
    private static void hashCoreLocal(MD5Core state, byte[] array, uint offset, uint length)
    {
        // Number of bytes already waiting in the buffer, that is the byte count mod 64. After 70
        // bytes the bit count is 560, 560 >> 3 = 70, and 70 & 0x3F = 6.
        var index = state.InternalCounter >> 3 & 0x3F;
        // The low counter is in bits and may wrap around; a result smaller than the bits just
        // added shows that it wrapped.
        state.InternalCounter += length << 3;

        if(state.InternalCounter < length << 3)
        {
            state.InternalCounterHigh++;
        }

        // The length bits that fall off when the length is shifted left by 3 go into the high
        // word, so the two words together hold a 64-bit bit count.
        state.InternalCounterHigh += length >> 29;

        // Bytes still needed to fill the partial block in the buffer.
        var partInLen = 64 - index;
        uint i = 0;

        // Only when the new data completes the buffered block; otherwise everything is appended to
        // the buffer below.
        if(length >= partInLen)
        {
            Buffer.BlockCopy(array,
                (int)offset,
                state.Buffer(),
                (int)index,
                (int)partInLen);

            // Processes the block that was just completed in the buffer.
            md5Core(state, state.Buffer(), 0);

            i = partInLen;

            // Further full blocks are hashed straight from the caller's array with no copy. With 6
            // bytes buffered and 200 new: 58 fill the buffer, blocks start at 58 and 122, and at
            // 186 the test 249 < 200 stops the loop.
            for(; i + 63 < length; i += 64)
            {
                md5Core(state, array, offset + i);
            }

            // Any remainder now starts a fresh block at buffer position 0.
            index = 0;
        }

        // Saves the tail for the next call. In the example above, bytes 186 to 199 (14 bytes) are
        // saved, and 6 + 200 = 3 * 64 + 14.
        Buffer.BlockCopy(array,
            (int)(offset + i),
            state.Buffer(),
            (int)index,
            (int)(length - i));
    }

    /// <summary>Completes the hash: pads the data, appends the length and writes the result.</summary>
    /// <param name="result">The output to return to the caller of the function.</param>
    /// <param name="state">The state of the array.</param>
    private static void finalizeHashValue(byte[] result, MD5Core state)
    {
        // The length is captured before padding, because hashing the padding also advances the
        // counters.
        var bits = new byte[8];
        encode(bits,
            new[] { state.InternalCounter, state.InternalCounterHigh });

        var index = state.InternalCounter >> 3 & 0x3F;
        // Pads so the buffer holds 56 bytes mod 64, which leaves room for the 8 length bytes. At
        // index 10, padLen is 46; at index 60 it is 60, giving 120 = 64 + 56, which spills into
        // one more block.
        var padLen = index < 56 ? 56 - index : 120 - index;

        hashCoreLocal(state,
            DATABUFFER_PADDING,
            0,
            padLen);

        // These 8 bytes complete the last block, so hashCoreLocal runs md5Core on it and the
        // buffer ends up empty.
        hashCoreLocal(state,
            bits,
            0,
            8);

        // The digest is the four chaining words written lowest byte first, 16 bytes in total.
        encode(result,
            new[] { state.A, state.B, state.C, state.D });

        // Wipes the chaining words, counters and buffer once the digest has been written.
        state.Zeroize();
    }

    /// <summary>Primary per-block hash function.</summary>
    /// <param name="state">The state of the current calculated hash.</param>
    /// <param name="array">The array to hash.</param>
    /// <param name="offset">The offset to start hashing.</param>
    private static void md5Core(MD5Core state, byte[] array, uint offset)
    {
        // Works on local copies; the results are added back into the chaining words at the end.
        var a = state.A;
        var b = state.B;
        var c = state.C;
        var d = state.D;

        // Reads 16 little-endian words from the 64 bytes at offset, in the caller's array or in
        // the core buffer.
        var x = decode(array, offset);

        FF(ref a,
            ref b,
            ref c,
            ref d,
            x);

        GG(ref a,
            ref b,
            ref c,
            ref d,
            x);

        HH(ref a,
            ref b,
            ref c,
            ref d,
            x);

        II(ref a,
            ref b,
            ref c,
            ref d,
            x);

        state.A += a;
        state.B += b;
        state.C += c;
        state.D += d;

        // Clears the decoded words of this block once they are no longer needed.
        Array.Clear(x,
            0,
            x.Length);
    }

    /// <summary>Write 32 bit unsigned integers into an array of bytes, lowest byte first.</summary>
    /// <param name="array">The array to write to.</param>
    /// <param name="value">The values to encode.</param>
    private static void encode(byte[] array, uint[] value)
    {
        // Writes 4 bytes for each value, so the array must be at least 4 * value.Length long, for
        // example 8 bytes for the two counter words.
        var localLength = value.Length;
        uint i = 0;

        for(; i < localLength; i++)
        {
            var valueIndex = i * 4;
            array[valueIndex] = (byte)(value[i] & 0xff);
            array[valueIndex + 1] = (byte)((value[i] >> 8) & 0xff);
            array[valueIndex + 2] = (byte)((value[i] >> 16) & 0xff);
            array[valueIndex + 3] = (byte)((value[i] >> 24) & 0xff);
        }
    }

    /// <summary>Combine 64 bytes into sixteen 32 bit unsigned integers.</summary>
    /// <param name="array">The array to combine.</param>
    /// <param name="offset">The offset to start from.</param>
    /// <returns>Sixteen unsigned 32 bit integers that represent the block starting at <paramref name="offset" />.
    /// </returns>
    private static uint[] decode(byte[] array, uint offset)
    {
        // Reads exactly 64 bytes, so offset + 63 must lie inside the array; hashCoreLocal only
        // calls md5Core when a full block is present.
        var length = 16;
        var returnVal = new uint[length];

        var localLength = returnVal.Length;
        uint i = 0;

        for(; i < localLength; i++)
        {
            var j = offset + (i * 4);
            returnVal[i] = array[j] | ((uint)array[j + 1] << 8) | ((uint)array[j + 2] << 16) | ((uint)array[j + 3] << 24);
        }

        return returnVal;
    }

    #region MD5 Helper Functions

    /// <summary>
    /// First round: each step uses (b &amp; c) | (~b &amp; d), which takes bits of c where b is set
    /// and bits of d elsewhere. It reads message words 0 to 15 in order, with TableT entries 1 to
    /// 16 and rotations 7, 12, 17 and 22.
    /// </summary>
    private static void FF(ref uint a, ref uint b, ref uint c, ref uint d, uint[] list)
    {
        // Each step updates one register and rotates the roles a, d, c, b, so each register
        // changes four times per round.
        a = b
          + circularShift(a
                        + ((b & c) | (~b & d))
                        + list[0]
                        + TableT[1],
                7);

        d = a
          + circularShift(d
                        + ((a & b) | (~a & c))
                        + list[1]
                        + TableT[2],
                12);

        c = d
          + circularShift(c
                        + ((d & a) | (~d & b))
                        + list[2]
                        + TableT[3],
                17);

        b = c
          + circularShift(b
                        + ((c & d) | (~c & a))
                        + list[3]
                        + TableT[4],
                22);

        a = b
          + circularShift(a
                        + ((b & c) | (~b & d))
                        + list[4]
                        + TableT[5],
                7);

        d = a
          + circularShift(d
                        + ((a & b) | (~a & c))
                        + list[5]
                        + TableT[6],
                12);

        c = d
          + circularShift(c
                        + ((d & a) | (~d & b))
                        + list[6]
                        + TableT[7],
                17);

        b = c
          + circularShift(b
                        + ((c & d) | (~c & a))
                        + list[7]
                        + TableT[8],
                22);

        a = b
          + circularShift(a
                        + ((b & c) | (~b & d))
                        + list[8]
                        + TableT[9],
                7);

        d = a
          + circularShift(d
                        + ((a & b) | (~a & c))
                        + list[9]
                        + TableT[10],
                12);

        c = d
          + circularShift(c
                        + ((d & a) | (~d & b))
                        + list[10]
                        + TableT[11],
                17);

        b = c
          + circularShift(b
                        + ((c & d) | (~c & a))
                        + list[11]
                        + TableT[12],
                22);

        a = b
          + circularShift(a
                        + ((b & c) | (~b & d))
                        + list[12]
                        + TableT[13],
                7);

        d = a
          + circularShift(d
                        + ((a & b) | (~a & c))
                        + list[13]
                        + TableT[14],
                12);

        c = d
          + circularShift(c
                        + ((d & a) | (~d & b))
                        + list[14]
                        + TableT[15],
                17);

        b = c
          + circularShift(b
                        + ((c & d) | (~c & a))
                        + list[15]
                        + TableT[16],
                22);
    }

    /// <summary>
    /// Second round: takes bits of b where d is set and bits of c elsewhere. Word indices start at
    /// 1 and step by 5 mod 16 (1, 6, 11, 0, 5, ...), with TableT entries 17 to 32 and rotations 5,
    /// 9, 14 and 20.
    /// </summary>
    private static void GG(ref uint a, ref uint b, ref uint c, ref uint d, uint[] list)
    {
        a = b
          + circularShift(a
                        + ((b & d) | (c & ~d))
                        + list[1]
                        + TableT[17],
                5);

        d = a
          + circularShift(d
                        + ((a & c) | (b & ~c))
                        + list[6]
                        + TableT[18],
                9);

        c = d
          + circularShift(c
                        + ((d & b) | (a & ~b))
                        + list[11]
                        + TableT[19],
                14);

        b = c
          + circularShift(b
                        + ((c & a) | (d & ~a))
                        + list[0]
                        + TableT[20],
                20);

        a = b
          + circularShift(a
                        + ((b & d) | (c & ~d))
                        + list[5]
                        + TableT[21],
                5);

        d = a
          + circularShift(d
                        + ((a & c) | (b & ~c))
                        + list[10]
                        + TableT[22],
                9);

        c = d
          + circularShift(c
                        + ((d & b) | (a & ~b))
                        + list[15]
                        + TableT[23],
                14);

        b = c
          + circularShift(b
                        + ((c & a) | (d & ~a))
                        + list[4]
                        + TableT[24],
                20);

        a = b
          + circularShift(a
                        + ((b & d) | (c & ~d))
                        + list[9]
                        + TableT[25],
                5);

        d = a
          + circularShift(d
                        + ((a & c) | (b & ~c))
                        + list[14]
                        + TableT[26],
                9);

        c = d
          + circularShift(c
                        + ((d & b) | (a & ~b))
                        + list[3]
                        + TableT[27],
                14);

        b = c
          + circularShift(b
                        + ((c & a) | (d & ~a))
                        + list[8]
                        + TableT[28],
                20);

        a = b
          + circularShift(a
                        + ((b & d) | (c & ~d))
                        + list[13]
                        + TableT[29],
                5);

        d = a
          + circularShift(d
                        + ((a & c) | (b & ~c))
                        + list[2]
                        + TableT[30],
                9);

        c = d
          + circularShift(c
                        + ((d & b) | (a & ~b))
                        + list[7]
                        + TableT[31],
                14);

        b = c
          + circularShift(b
                        + ((c & a) | (d & ~a))
                        + list[12]
                        + TableT[32],
                20);
    }

    /// <summary>
    /// Third round: XOR of the three other registers. Word indices start at 5 and step by 3 mod 16
    /// (5, 8, 11, 14, 1, ...), with TableT entries 33 to 48 and rotations 4, 11, 16 and 23.
    /// </summary>
    private static void HH(ref uint a, ref uint b, ref uint c, ref uint d, uint[] list)
    {
        a = b
          + circularShift(a
                        + (b ^ c ^ d)
                        + list[5]
                        + TableT[33],
                4);

        d = a
          + circularShift(d
                        + (a ^ b ^ c)
                        + list[8]
                        + TableT[34],
                11);

        c = d
          + circularShift(c
                        + (d ^ a ^ b)
                        + list[11]
                        + TableT[35],
                16);

        b = c
          + circularShift(b
                        + (c ^ d ^ a)
                        + list[14]
                        + TableT[36],
                23);

        a = b
          + circularShift(a
                        + (b ^ c ^ d)
                        + list[1]
                        + TableT[37],
                4);

        d = a
          + circularShift(d
                        + (a ^ b ^ c)
                        + list[4]
                        + TableT[38],
                11);

        c = d
          + circularShift(c
                        + (d ^ a ^ b)
                        + list[7]
                        + TableT[39],
                16);

        b = c
          + circularShift(b
                        + (c ^ d ^ a)
                        + list[10]
                        + TableT[40],
                23);

        a = b
          + circularShift(a
                        + (b ^ c ^ d)
                        + list[13]
                        + TableT[41],
                4);

        d = a
          + circularShift(d
                        + (a ^ b ^ c)
                        + list[0]
                        + TableT[42],
                11);

        c = d
          + circularShift(c
                        + (d ^ a ^ b)
                        + list[3]
                        + TableT[43],
                16);

        b = c
          + circularShift(b
                        + (c ^ d ^ a)
                        + list[6]
                        + TableT[44],
                23);

        a = b
          + circularShift(a
                        + (b ^ c ^ d)
                        + list[9]
                        + TableT[45],
                4);

        d = a
          + circularShift(d
                        + (a ^ b ^ c)
                        + list[12]
                        + TableT[46],
                11);

        c = d
          + circularShift(c
                        + (d ^ a ^ b)
                        + list[15]
                        + TableT[47],
                16);

        b = c
          + circularShift(b
                        + (c ^ d ^ a)
                        + list[2]
                        + TableT[48],
                23);
    }

    /// <summary>
    /// Fourth round: c ^ (b | ~d) in rotating roles. Word indices start at 0 and step by 7 mod 16
    /// (0, 7, 14, 5, 12, ...), with TableT entries 49 to 64 and rotations 6, 10, 15 and 21.
    /// </summary>
    private static void II(ref uint a, ref uint b, ref uint c, ref uint d, uint[] list)
    {
        a = b
          + circularShift(a
                        + (c ^ (b | ~d))
                        + list[0]
                        + TableT[49],
                6);

        d = a
          + circularShift(d
                        + (b ^ (a | ~c))
                        + list[7]
                        + TableT[50],
                10);

        c = d
          + circularShift(c
                        + (a ^ (d | ~b))
                        + list[14]
                        + TableT[51],
                15);

        b = c
          + circularShift(b
                        + (d ^ (c | ~a))
                        + list[5]
                        + TableT[52],
                21);

        a = b
          + circularShift(a
                        + (c ^ (b | ~d))
                        + list[12]
                        + TableT[53],
                6);

        d = a
          + circularShift(d
                        + (b ^ (a | ~c))
                        + list[3]
                        + TableT[54],
                10);

        c = d
          + circularShift(c
                        + (a ^ (d | ~b))
                        + list[10]
                        + TableT[55],
                15);

        b = c
          + circularShift(b
                        + (d ^ (c | ~a))
                        + list[1]
                        + TableT[56],
                21);

        a = b
          + circularShift(a
                        + (c ^ (b | ~d))
                        + list[8]
                        + TableT[57],
                6);

        d = a
          + circularShift(d
                        + (b ^ (a | ~c))
                        + list[15]
                        + TableT[58],
                10);

        c = d
          + circularShift(c
                        + (a ^ (d | ~b))
                        + list[6]
                        + TableT[59],
                15);

        b = c
          + circularShift(b
                        + (d ^ (c | ~a))
                        + list[13]
                        + TableT[60],
                21);

        a = b
          + circularShift(a
                        + (c ^ (b | ~d))
                        + list[4]
                        + TableT[61],
                6);

        d = a
          + circularShift(d
                        + (b ^ (a | ~c))
                        + list[11]
                        + TableT[62],
                10);

        c = d
          + circularShift(c
                        + (a ^ (d | ~b))
                        + list[2]
                        + TableT[63],
                15);

        b = c
          + circularShift(b
                        + (d ^ (c | ~a))
                        + list[9]
                        + TableT[64],
                21);
    }

    #endregion

    #region Nested type: MD5Core

    /// <summary>Класс памяти.</summary>
    private sealed class MD5Core
    {
        /// <summary>
        /// Backing fields are hidden from the debugger; the code reaches them only through the
        /// properties and methods below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint column_a;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint column_b;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint column_c;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint column_d;

        /// <summary>
        /// countLow and countHigh are the low and high halves of the message length in bits, kept
        /// by hashCoreLocal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint countLow;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint countHigh;

        /// <summary>
        /// Holds the bytes of a not yet complete 64-byte block between HashCore calls; Buffer
        /// returns this array itself, so callers write into it in place.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly byte[] dataBuffer;

        /// <summary>Создание экземпляра <see cref="MD5Core" />.</summary>
        public MD5Core() =>
            dataBuffer = new byte[BLOCKSTORAGE_LENGTH];

        public uint A
        {
            get => column_a;
            set => column_a = value;
        }

        public uint B
        {
            get => column_b;
            set => column_b = value;
        }

        public uint C
        {
            get => column_c;
            set => column_c = value;
        }

        public uint D
        {
            get => column_d;
            set => column_d = value;
        }

        public uint InternalCounter
        {
            get => countLow;
            set => countLow = value;
        }

        public uint InternalCounterHigh
        {
            get => countHigh;
            set => countHigh = value;
        }

        /// <summary>Получить внутреннюю память.</summary>
        public byte[] Buffer() =>
            dataBuffer;

        /// <summary>Установить все значения внутренних свойств в 0.</summary>
        public void Zeroize()
        {
            // The chained assignment sets the counters and all four words to zero.
            InternalCounterHigh =
                InternalCounter
                    = D
                        = C
                            = B
                                = A = 0;

            Array.Clear(Buffer(),
                0,
                Buffer().Length);
        }

        /// <summary>Получить дубликат текущего экземпляра.</summary>
        public MD5Core Clone()
        {
            // The object initializer copies the words and counters; the buffer needs a separate
            // copy because the new core gets its own array.
            var core = new MD5Core
            {
                A = A,
                B = B,
                C = C,
                D = D,
                InternalCounterHigh = InternalCounterHigh,
                InternalCounter = InternalCounter
            };

            var returnCore = core;

            Array.Copy(Buffer(),
                0,
                returnCore.Buffer(),
                0,
                returnCore.Buffer().Length);

            return returnCore;
        }

        /// <summary>Сброс текущих значений.</summary>
        public void Reset()
        {
            uint initZero;
            // Both halves of the bit count start at zero, so index is 0 and any bytes left in the
            // buffer are overwritten before a block is processed.
            InternalCounterHigh = initZero = 0;
            InternalCounter = initZero;

            // Loads the fixed starting values of the four chaining words.
            A = 0x6_745_230_1;
            B = 0x0_EFC_DAB_89;
            C = 0x0_98B_AD_CFE;
            D = 0x1_032_547_6;
        }
    }

    #endregion

    #endregion Internal implementation details
}

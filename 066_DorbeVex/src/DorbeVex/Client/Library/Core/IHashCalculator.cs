/*
 * Computes a hash over a stream's contents and returns it as raw bytes.
 */
using System.IO;

namespace DorbeVex.Client.Library.Core {
    public interface IHashCalculator {
        byte[] ComputeHash(Stream stream);
    }
}

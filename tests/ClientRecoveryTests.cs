using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using VALSAFEN.Client.Core.Recovery;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// Restore (045 chunk F). The restore engine (Engines/Recovery) waits on Account, the DB layer
    /// and the local backup manager; here the download stream the restore queue reads through.
    /// </summary>
    public class ClientRecoveryTests
    {
        [Fact]
        public void RestoreDownloadDecryptsCountsAndStopsOrCancels()
        {
            byte[] plain = new byte[1000];
            new Random(1).NextBytes(plain);
            byte[] cipher;
            using (var aes = Aes.Create())
            {
                aes.Key = new byte[32];
                aes.IV = new byte[16];
                using (var enc = aes.CreateEncryptor())
                    cipher = enc.TransformFinalBlock(plain, 0, plain.Length);

                long reported = 0;
                using (var cts = new CancellationTokenSource())
                using (var stream = new PausableCryptoStream(new MemoryStream(cipher), aes.CreateDecryptor(), CryptoStreamMode.Read, cts.Token))
                {
                    stream.OnRead += n => reported = n;
                    var buffer = new byte[400];
                    var output = new MemoryStream();
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        output.Write(buffer, 0, read);
                    Assert.Equal(plain, output.ToArray());
                    Assert.Equal(plain.Length, reported);

                    cts.Cancel();
                    Assert.Throws<OperationCanceledException>(() => stream.Read(buffer, 0, buffer.Length));
                    // Stop is checked before cancellation.
                    stream.Stop();
                    Assert.Throws<DownloadAbortedException>(() => stream.Read(buffer, 0, buffer.Length));
                }
            }
        }
    }
}

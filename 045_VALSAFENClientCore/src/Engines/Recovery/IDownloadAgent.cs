/*
 * Download contract with Progress events and two Download overloads, one taking a single decryptor
 * and one taking streaming and legacy keys with a web executor. It also has an IsFromCache flag.
 */
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using System;
using System.Security.Cryptography;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public interface IDownloadAgent
    {
        event EventHandler<DownloadProgress> Progress;

        void Download(ICryptoTransform decryptor);
        void Download(IStreamingEncKey envelopeKey, IEncKey legacyKey, WebExecutor executor);

        bool IsFromCache { get; }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Migration;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Gets a sealed artifact to the server, unless the marker beside it says it has already been
    /// dealt with. How it gets there is the transport's business, not this class's; see
    /// <see cref="HttpMigrationArtifactTransport"/>.
    /// </summary>
    public class MigrationArtifactUploader : Logged<MigrationArtifactUploader>
    {
        private readonly IMigrationArtifactTransport _transport;

        /// <param name="transport">Defaults to <see cref="HttpMigrationArtifactTransport"/>. Pass one
        /// when testing.</param>
        public MigrationArtifactUploader(IMigrationArtifactTransport transport = null)
        {
            // Ten minutes (600000 ms) is only the default transport's setting; a transport passed
            // in keeps its own.
            _transport = transport ?? new HttpMigrationArtifactTransport(600000);
        }

        /// <summary>
        /// <paramref name="sourcePath"/> is the machine's current artifact. When
        /// <paramref name="sourceFingerprint"/> is given, whether the artifact was already dealt with
        /// is decided on it rather than on the file's length and time stamp.
        /// </summary>
        /// <param name="key">The key the artifact was sealed under. When it is not given the record
        /// kept beside the file is read; when there is no such record either, the artifact is not
        /// offered.</param>
        public MigrationSendResult SendIfDue(Account account, MigrationArtifactKind kind, string sourcePath, MigrationDevice device, string sourceFingerprint = null, MigrationKey key = null, CancellationToken cancel = default(CancellationToken))
        {
            Guard.AgainstNull(account, "account");
            Guard.AgainstNullOrEmpty(sourcePath, "sourcePath");

            using(var op = this.Operation())
            {
                try
                {
                    // A missing artifact is not a failure: there is simply nothing collected yet,
                    // so no marker is read or written.
                    if(!File.Exists(sourcePath))
                    {
                        return MigrationSendResult.NothingToSend();
                    }

                    // A key passed in wins over the record beside the file; the record is only
                    // read when no key is given.
                    var keyId = key?.KeyId ?? MigrationArtifactSeal.TryRead(sourcePath);

                    if(keyId == null)
                    {
                        // No marker is written here, so the same artifact is refused again on
                        // every call until it is replaced.
                        op.Warn("Nothing records which key sealed this artifact, so it is not offered; the next collection replaces it with one that does.");

                        return MigrationSendResult.Failed("Nothing records which key the artifact was sealed under.");
                    }

                    var source = new FileInfo(sourcePath);

                    var marker = MigrationUploadMarker.TryRead(sourcePath);

                    // A marker for a different key, fingerprint, length or time stamp does not
                    // stop the send, so a re-collected or re-sealed artifact goes out again.
                    if(marker != null && IsCovered(marker, source, sourceFingerprint, keyId))
                    {
                        op.Debug("This artifact has already been dealt with, nothing to do");

                        return MigrationSendResult.AlreadySettled();
                    }

                    return Send(account, kind, sourcePath, sourceFingerprint, source, device, keyId, cancel, op);
                }
                catch(OperationCanceledException)
                {
                    // Cancellation is let through to the caller rather than reported as a failed
                    // send.
                    throw;
                }
                catch(Exception e)
                {
                    op.Error(e, "Failed to send the migration artifact");

                    // Any other failure, the transport's included, leaves no marker, so the next
                    // call tries again.
                    return MigrationSendResult.Failed(e.Message);
                }
            }
        }

        /// <summary>
        /// With a fingerprint the marker is asked about that content and that key; without one,
        /// about the file's length, time stamp and key.
        /// </summary>
        private static bool IsCovered(MigrationUploadMarker marker, FileInfo source, string sourceFingerprint, string keyId)
        {
            if(sourceFingerprint != null)
            {
                return marker.Covers(sourceFingerprint, keyId);
            }

            return marker.Covers(source, keyId);
        }

        private MigrationSendResult Send(Account account, MigrationArtifactKind kind, string sourcePath, string sourceFingerprint, FileInfo source, MigrationDevice device, string keyId, CancellationToken cancel, Operations.Operation op)
        {
            var taken = sourcePath;

            // This times only reading the length; the server request below falls outside it.
            var requestingTime = Stopwatch.StartNew();

            var bodyLength = source.Length;

            requestingTime.Stop();

            // The length sent here is the one read just before; a file that grows afterwards is
            // still announced at this length.
            var upload = account.BackupServer.GetMigrationArtifactUploadUrl(kind, device, keyId, bodyLength, cancel);

            switch(upload.Result)
            {
                case GetMigrationArtifactUploadUrlResultEnum.Success:
                    break;

                case GetMigrationArtifactUploadUrlResultEnum.ArtifactTooLarge:
                    op.Warn("The artifact is [{0}] byte(s), over the [{1}] byte ceiling; it will not be sent", bodyLength, upload.MaxContentLength);

                    //  Marked, not kept for another try.
                    MigrationUploadMarker.WriteTooLarge(sourcePath, source, keyId, sourceFingerprint);

                    // A too-large artifact is marked before it is taken down, so it is not offered
                    // again while it stays unchanged.
                    TakeDown(taken, op);

                    return MigrationSendResult.TooLarge(bodyLength, upload.MaxContentLength, requestingTime.Elapsed);

                default:
                    op.Warn("The server did not grant an upload: [{0}]", upload.Result);

                    //  Nothing was taken down, so the artifact is still where the caller put it, and
                    //  still needing to be sent.
                    return MigrationSendResult.Refused(bodyLength, requestingTime.Elapsed, upload.Result.ToString());
            }

            var transferringTime = Stopwatch.StartNew();

            // If this throws, no marker is written and the file stays, so the whole send is
            // repeated next time.
            _transport.Send(upload, taken, cancel);

            transferringTime.Stop();

            // The marker is written before the file is removed; if the removal fails, the marker
            // still keeps the copy from going out again.
            MigrationUploadMarker.WriteSent(sourcePath, source, keyId, sourceFingerprint);

            //  Sent and the marker is down, so the copy here has nothing more to do.
            TakeDown(taken, op);

            op.Info("Sent [{0}] as [{1}]", kind, upload.ObjectName);

            return MigrationSendResult.Sent(bodyLength, requestingTime.Elapsed, transferringTime.Elapsed);
        }

        /// <summary>
        /// Takes the artifact down once it has been dealt with, together with the record of the key
        /// it was sealed under.
        /// </summary>
        private static void TakeDown(string sourcePath, Operations.Operation op)
        {
            // A file that cannot be deleted is only logged; the key record is still forgotten
            // afterwards.
            Delete(sourcePath, op);

            MigrationArtifactSeal.Forget(sourcePath);
        }

        private static void Delete(string path, Operations.Operation op)
        {
            try
            {
                if(File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch(IOException e)
            {
                op.Warn("Could not remove [{0}]: {1}", path, e.Message);
            }
        }
    }
}

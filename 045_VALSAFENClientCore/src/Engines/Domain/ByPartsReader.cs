/*
 * Reads one data unit's file in sequential parts into buffers the caller supplies, and hashes what
 * it reads only when the file's modification time or size differs from the stored fingerprint. On
 * a network drive, network path or unexpected network error, it reopens the file at most once per
 * call. It then checks that size and time still match, seeks back to the last good position and
 * raises Reconnecting and InProgress status events. The caller calls TryReadNextPart until it
 * returns false, then UpdateFingerprint or GetFingerprint, then Dispose.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using DorbeVex.Common;

namespace VALSAFEN.Client.Core.Engines.Domain
{
    public class ByPartsReader : IDisposable
    {
        private readonly HashAlgorithm _hashAlgorithm;
        private readonly IFingerprintCalculator _fingerprintCalculator;
        private Stream _fileStream;
        public DataUnit DataUnit { get; }
        public IFileReader FileReader { get; }
        public IEventBus EBus { get; }
        public DateTime ModifyDateUtc { get; }
        public long FileSize { get; }
        public long Position { get; private set; }

        public ByPartsReader(DataUnit dataUnit, IFileReader fileReader, IEventBus eBus, IFingerprintCalculator fingerprintCalculator)
        {
            DataUnit = dataUnit ?? throw new ArgumentNullException(nameof(dataUnit));
            FileReader = fileReader;
            EBus = eBus;
            _fingerprintCalculator = fingerprintCalculator;
            _fileStream = fileReader.Open(dataUnit);
            ModifyDateUtc = dataUnit.ModificationTime.ToUniversalTime();
            FileSize = _fileStream.Length;

            // Both values must match the stored fingerprint to skip hashing; a mismatch in either
            // one hashes the whole file. A null Hasher also leaves _hashAlgorithm null.
            var calculateHash = ModifyDateUtc != dataUnit.Fingerprint.ModifyDateUtc || FileSize != dataUnit.Fingerprint.FileSize;
            _hashAlgorithm = calculateHash ? fingerprintCalculator.Hasher?.NewHashAlgorithm() : null;
        }

        public bool TryReadNextPart(byte[] buffer, out int read, ICancellation cancel)
        {
            var wasReopened = false;
            while (true)
            {
                try
                {
                    // A read may return fewer bytes than the buffer holds; only 0 marks the end of
                    // the file.
                    read = _fileStream.Read(buffer, 0, buffer.Length);
                    // Cancellation is checked after the read, so the bytes of a cancelled call are
                    // neither hashed nor counted in Position.
                    cancel.ThrowIfCancellationRequested();
                    if (_hashAlgorithm != null)
                    {
                        // The zero-byte read at the end of the file finalises the hash; Hash is
                        // usable only after that final block.
                        if (read > 0)
                            _hashAlgorithm.TransformBlock(buffer, 0, read, null, 0);
                        else
                            _hashAlgorithm.TransformFinalBlock(buffer, 0, read);
                    }

                    // Position moves only after a successful read, so a reopened stream resumes
                    // exactly after the last bytes handed out.
                    Position = _fileStream.Position;
                    return read > 0;
                }
                catch (IOException e)
                {
                    // wasReopened is local to the call, so each call may reopen once; a second
                    // failure, or any other IOException, is rethrown.
                    if (wasReopened || !(e.NetworkDriveNotAvailable() || e.NetworkPathNotFound() || e.UnexpectedNetworkErrorOccurred()))
                        throw;

                    _fileStream.Close();
                    _fileStream.Dispose();
                    EBus.Event<FileStatusChanged>().Raise(
                        DataUnit.Path(),
                        DorbeVex.ObraLio.Contracts.FileStatus.Reconnecting
                    );
                    _fileStream = FileReader.Open(DataUnit);
                    // The reopened file is compared with the size and time taken in the
                    // constructor; if either changed, resuming would join two versions, so the
                    // read is aborted.
                    if (_fileStream.Length != FileSize || ModifyDateUtc != DataUnit.ModificationTime.ToUniversalTime())
                        throw new BackupSetFileWasChangedException();

                    // The loop then repeats the failed read from the restored position.
                    _fileStream.Seek(Position, SeekOrigin.Begin);
                    EBus.Event<FileStatusChanged>().Raise(DataUnit.Path(), DorbeVex.ObraLio.Contracts.FileStatus.InProgress);
                    wasReopened = true;
                }
            }
        }

        public void UpdateFingerprint()
        {
            // A DeltaFile keeps its fingerprint, and without a hash the stored fingerprint already
            // matches the file.
            if (DataUnit is DeltaFile)
                return;
            if (_hashAlgorithm == null)
                return;

            DataUnit.Fingerprint = GetFingerprint();
        }

        public Fingerprint GetFingerprint()
        {
            if (_hashAlgorithm != null)
            {
                // _hashAlgorithm.Hash is set only once the end of the file was read, so this needs
                // the reads to have reached the end.
                return _fingerprintCalculator.Create(
                    DataUnit,
                    FileSize,
                    _hashAlgorithm.Hash,
                    ModifyDateUtc
                );
            }
            // Without hashing, the stored hash and date are reused; FileSize equals the stored
            // size in this case anyway.
            return new Fingerprint(DataUnit, FileSize, DataUnit.Fingerprint.Hash, DataUnit.Fingerprint.ModifyDateUtc);
        }

        public void Dispose()
        {
            _fileStream?.Dispose();
            _hashAlgorithm?.Dispose();
        }
    }
}

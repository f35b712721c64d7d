using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Migration;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Packs a migration artifact: the documents go into a zip archive, and the archive is sealed
    /// to the artifact's key. The zip library only ever sees a plaintext stream.
    /// </summary>
    public class MigrationArtifactPackager : Logged<MigrationArtifactPackager>
    {
        /// <summary>
        /// A build is written to the target path with this appended and moved into place only once
        /// it is complete.
        /// </summary>
        private const string BuildingExtension = ".building";

        /// <summary>
        /// Packs <paramref name="documents"/> into a new artifact at <paramref name="targetPath"/>,
        /// replacing what is there. Returns the size of the finished artifact on disk.
        /// </summary>
        public long Pack(IReadOnlyCollection<MigrationArtifactDocument> documents, string targetPath, MigrationKey key)
        {
            Guard.AgainstNull(documents, nameof(documents));

            // An empty collection is refused, so an artifact built by this overload always holds
            // at least one entry.
            if(!documents.Any())
            {
                throw new ArgumentException("There is nothing to pack.", nameof(documents));
            }

            return Pack(targetPath, key, documents.Count, archive =>
            {
                //  UTF-8, byte order mark left off.
                foreach(var document in documents)
                {
                    // Entry names are not checked here, so two documents with the same name both
                    // go into the archive.
                    using(var stream = archive.CreateEntry(document.Name, CompressionLevel.Optimal).Open())
                    using(var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                    {
                        writer.Write(document.Content);
                    }
                }
            });
        }

        /// <summary>
        /// Packs an artifact whose documents are only produced as the archive is written at
        /// <paramref name="targetPath"/>, replacing what is there.
        ///
        /// <para><paramref name="fill"/> is handed a way to open an entry and write into it, and
        /// answers whether the whole of the material was delivered.</para>
        ///
        /// <para>The artifact is built beside <paramref name="targetPath"/> and moved into place only
        /// when <paramref name="fill"/> completed and, when <paramref name="mayReplace"/> is given,
        /// only once that agrees. Otherwise null is returned, what is at the target is left alone and
        /// the partial build is removed.</para>
        /// </summary>
        public long? PackAsWritten(string targetPath, MigrationKey key, Func<Func<string, TextWriter>, bool> fill, Func<bool> mayReplace = null)
        {
            Guard.AgainstNullOrEmpty(targetPath, nameof(targetPath));
            Guard.AgainstNull(key, nameof(key));
            Guard.AgainstNull(fill, nameof(fill));

            // Any earlier partial build at this path is deleted by the inner Pack before it starts
            // again.
            var sourcePath = targetPath + BuildingExtension;

            var taken = false;

            try
            {
                var completed = false;

                var length = Pack(sourcePath, key, 0, archive =>
                {
                    // Each writer returned to fill must be disposed by fill before the archive is
                    // closed, or its entry is left unfinished.
                    completed = fill(name => new StreamWriter(archive.CreateEntry(name, CompressionLevel.Optimal).Open(), new UTF8Encoding(false)));
                });

                if(!completed)
                {
                    return null;
                }

                // mayReplace runs only after a complete build and before the old artifact is
                // touched, so declining leaves the target as it was.
                if(mayReplace != null && !mayReplace())
                {
                    return null;
                }

                // File.Move on .NET Framework does not overwrite, so the old artifact is removed
                // first; a failure between the two steps leaves no artifact at the target.
                Delete(targetPath);
                File.Move(sourcePath, targetPath);

                taken = true;

                return length;
            }
            finally
            {
                if(!taken)
                {
                    // A build that failed, gave way or was declined is always removed, so no
                    // ".building" file is left behind.
                    Delete(sourcePath);
                }
            }
        }

        private long Pack(string targetPath, MigrationKey key, int count, Action<ZipArchive> fill)
        {
            Guard.AgainstNullOrEmpty(targetPath, nameof(targetPath));
            Guard.AgainstNull(key, nameof(key));

            using(var op = this.Operation())
            {
                var directory = Path.GetDirectoryName(targetPath);

                if(!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // FileMode.CreateNew below throws if the file exists, so any earlier file is
                // removed first.
                Delete(targetPath);

                using(var sink = new FileStream(targetPath, FileMode.CreateNew, FileAccess.Write))
                using(var envelope = key.ToEncKey().OpenEncryptingStream(sink, CancellationToken.None))
                using(var archive = new ZipArchive(envelope, ZipArchiveMode.Create, true))
                {
                    fill(archive);
                }

                // The length is read after all the streams are closed, so it is the size of the
                // sealed file on disk, not of the plain zip.
                var length = new FileInfo(targetPath).Length;

                if(count > 0)
                {
                    op.Info("Packed {0} document(s) into [{1}] byte(s)", count, length);
                }
                else
                {
                    op.Info("Packed [{0}] byte(s)", length);
                }

                return length;
            }
        }

        private static void Delete(string path)
        {
            if(File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}

/*
 * Extracts every entry of a zip archive into a destination directory with the DotNetZip library,
 * raising Starting before the work and Finished after it. Start runs synchronously: it marks the
 * state Processing and rejects the archive at the first entry whose resolved path leaves the
 * destination. It ends in Completed, or in Terminated with ErrorMessage set. Event subscription
 * accessors lock on the instance, while the handlers are invoked without a lock.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using Ionic.Zip;

using DorbeVex.Common;
using DorbeVex.Integration.Ace;

namespace CalnoNo.TordeTro
{
    public class UncompressZip64Process : IUncompressable
    {
        private string archiveFileName;
        private string destinationDir;
        private UncompressState state;
        private Action<long, long> progressHandler;
        private EventHandler startingHandler;
        private EventHandler finishedHandler;

        public UncompressZip64Process(string archiveFile, string finalDirectory)
        {
            archiveFileName = archiveFile;
            destinationDir = finalDirectory;
            state = UncompressState.Ready;
        }

        public string ArchiveFileName
        {
            set { archiveFileName = value; }
        }

        public string DestinationDir
        {
            set
            {
                destinationDir = value;
            }
        }

        public event Action<long, long> Progress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { progressHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { progressHandler -= value; }
        }
        public event EventHandler Starting
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { startingHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { startingHandler -= value; }
        }

        public event EventHandler Finished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { finishedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { finishedHandler -= value; }
        }

        public UncompressState State
        {
            get { return state; }
        }

        public string ErrorMessage { get; private set; }

        public void Start()
        {
            state = UncompressState.Processing;
            // Starting is raised outside the try. An exception from its handlers escapes Start,
            // leaves the state at Processing and skips Finished.
            OnStarting();
            try
            {
                using (var zipFile = ZipFile.Read(archiveFileName))
                {
                    var rootDir = GetRootDirectory(destinationDir);
                    foreach (ZipEntry zE in zipFile)
                    {
                        // Entries extracted before a rejected one stay on disk. The exception
                        // lands in the catch below, and the state becomes Terminated.
                        if (!IsInsideDirectory(rootDir, zE.FileName))
                            throw new InvalidDataException("Archive entry '" + zE.FileName + "' points outside the destination directory.");
                        zE.Extract(destinationDir);
                    }
                }
                state = UncompressState.Completed;
            }
            catch (Exception e)
            {
                SysLog.Error(e);
                ErrorMessage = e.Message;
                state = UncompressState.Terminated;
            }
            finally
            {
                // Finished fires on both success and failure, after the state is final, so
                // handlers can read State and ErrorMessage.
                OnFinished();
            }
        }
        
        /// <summary>
        /// Normalises the directory to an absolute path ending in a separator, using the current
        /// directory when none is given. The trailing separator stops the prefix test from matching
        /// a sibling: root C:\out\ does not prefix C:\outside\a.
        /// </summary>
        private static string GetRootDirectory(string dir)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "." : dir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return root;
        }

        private static bool IsInsideDirectory(string rootDir, string entryName)
        {
            // GetFullPath collapses '..' segments, so an entry named ..\x under C:\out\ resolves
            // to C:\x and fails the prefix test.
            var target = Path.GetFullPath(Path.Combine(rootDir, entryName));
            return target.StartsWith(rootDir, StringComparison.OrdinalIgnoreCase);
        }

        private void OnProgress(ulong progressSize, ulong totalSize)
        {
            if (progressHandler != null)
            {
                progressHandler((long)progressSize, (long)totalSize);
            }
        }

        private void OnStarting()
        {
            if (startingHandler != null) startingHandler(this, EventArgs.Empty);
        }

        private void OnFinished()
        {
            if (finishedHandler != null) finishedHandler(this, EventArgs.Empty);
        }
    }
}

/*
 * Exposes a native ACE library through the archiver interface. Each operation creates a fresh
 * AceWrap and forwards its progress reports to subscribers of this class's own Progress event. The
 * handler is detached in a finally block, so the wrapper keeps no reference to this instance
 * afterwards. Compression puts a single file into a new archive, first setting aside any archive
 * already at the target path. Reading from a stream is not supported.
 */
using System;
using System.IO;
using System.Threading;
using DorbeVex.Common;

namespace DorbeVex.Integration.Ace
{
    public class AceArchiver : IArchiver
    {
        private Action<long, long> progressAction;

        public event Action<long, long> Progress
        {
            // Lock-free subscribe: take a snapshot, combine, and publish only if the field still
            // holds the snapshot; otherwise retry with the value CompareExchange returned, so
            // concurrent subscribers are not lost.
            add
            {
                Action<long, long> action;
                var progressAction = this.progressAction;
                do
                {
                    action = progressAction;
                    var combined = (Action<long, long>)Delegate.Combine(action, value);
                    progressAction = Interlocked.CompareExchange(ref this.progressAction, combined, action);
                }
                while(progressAction != action);
            }

            // Same compare-and-retry loop using Delegate.Remove; removing a handler that was never
            // added leaves the list unchanged.
            remove
            {
                Action<long, long> action;
                var progressAction = this.progressAction;
                do
                {
                    action = progressAction;
                    var remaining = (Action<long, long>)Delegate.Remove(action, value);
                    progressAction = Interlocked.CompareExchange(ref this.progressAction, remaining, action);
                }
                while(progressAction != action);
            }
        }

        public void CompressFile(string initialFile, string finalFile)
        {
            Guard.AgainstNullOrEmpty(initialFile, nameof(initialFile));
            Guard.AgainstNullOrEmpty(finalFile, nameof(finalFile));

            // The archive's folder is both the ACE working directory and the home of the randomly
            // named backup.
            var workingDirectory = new FileInfo(finalFile).DirectoryName;

            var zipFile = new FileInfo(finalFile);
            // Any existing archive is moved aside first, so the result holds only the new file rather
            // than adding to an old archive; it is put back if no new archive is written.
            string backup = null;
            if(zipFile.Exists)
            {
                backup = Path.Combine(workingDirectory, Path.GetRandomFileName());
                zipFile.MoveTo(backup);
            }

            var ace = new AceWrap();
            ace.Progress += OnProgress;
            try
            {
                if(ace.CallAceInitDll(workingDirectory))
                {
                    ace.CallAceAdd(finalFile, initialFile, string.Empty, 0, false);
                }
            }
            finally
            {
                ace.Progress -= OnProgress;

                // Example: if finalFile already existed and the add wrote a new archive, the old
                // copy is deleted; if initialization failed, the old copy is moved back to
                // finalFile.
                if(backup != null)
                {
                    if(File.Exists(finalFile))
                    {
                        File.Delete(backup);
                    }
                    else
                    {
                        File.Move(backup, finalFile);
                    }
                }
            }
        }

        public void ExtractFile(string initialFile, string finalDirectory)
        {
            var ace = new AceWrap();
            ace.Progress += OnProgress;
            try
            {
                if(ace.CallAceInitDll(finalDirectory))
                {
                    // The outcome is only logged; the method returns normally whether extraction
                    // succeeds or fails.
                    SysLog.Info(ace.CallAceExtract(initialFile, finalDirectory, 0) ? "Extraction of {0} succeeded" : "Extraction of {0} failed", initialFile);
                }
            }
            finally
            {
                ace.Progress -= OnProgress;
            }
        }

        public void ExtractFromStream(Stream stream, string finalDirectory, long size = 0)
        {
            throw new NotSupportedException();
        }

        private void OnProgress(long value, long max)
        {
            // Copies the field once, so a concurrent unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            var handler = progressAction;
            if(handler != null)
            {
                handler(value, max);
            }
        }
    }
}

/*
 * Compresses one file into an ACE archive, or extracts an archive into a directory, by driving a
 * fresh AceWrap for each call and passing its progress reports on through the Progress event. Each
 * call subscribes AceOnProgress, calls CallAceInitDll for a directory, and adds or extracts only
 * if that returns true; the handler is removed in a finally block, so it is removed even when the
 * call throws.
 */
namespace DorbeVex.Integration.Ace
{
    using System;
    using System.IO;

    using DorbeVex.Common;

    public partial class AceArchiver : IArchiver
    {
        #region Events
        /// <summary>
        /// Carries the partial and total sizes reported by AceWrap during either operation; having
        /// no subscribers is allowed.
        /// </summary>
        public event Action<long, long> Progress;
        #endregion

        #region Public methods
        public void CompressFile(string initialFile, string finalFile)
        {
            Guard.AgainstNullOrEmpty(initialFile, "initialName");
            Guard.AgainstNullOrEmpty(finalFile, "finalName");

            var directory = new FileInfo(finalFile).DirectoryName;

            // Moved aside first so the add call writes a new archive instead of adding to an old one;
            // the old archive is put back if no new one is written.
            var archive = new FileInfo(finalFile);
            string backup = null;
            if (archive.Exists)
            {
                backup = Path.Combine(directory, Path.GetRandomFileName());
                archive.MoveTo(backup);
            }

            var ace = new AceWrap();
            ace.Progress += AceOnProgress;

            try
            {
                // When initialisation returns false, nothing is added and the finally block moves
                // the set-aside archive back; for example, an existing out.ace is restored
                // unchanged.
                if (ace.CallAceInitDll(directory))
                {
                    ace.CallAceAdd(finalFile, initialFile, string.Empty, 0, false);
                }
            }
            finally
            {
                ace.Progress -= AceOnProgress;

                if (backup != null)
                {
                    // A file at the target path after the add means a new archive was written, so
                    // the set-aside copy is deleted.
                    if (File.Exists(finalFile))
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
            ace.Progress += AceOnProgress;

            try
            {
                if (ace.CallAceInitDll(finalDirectory))
                {
                    // Only whether CallAceExtract returned true is logged; a false result raises
                    // no error.
                    SysLog.Info(ace.CallAceExtract(initialFile, finalDirectory, 0) ? "File extracted: {0}" : "File not extracted: {0}", initialFile);
                }
            }
            finally
            {
                ace.Progress -= AceOnProgress;
            }
        }
        #endregion

        #region Auxiliary methods
        private void AceOnProgress(long partialSize, long totalSize)
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot leave a null handler to invoke.
            var handler = Progress;
            if (handler != null)
            {
                handler(partialSize, totalSize);
            }
        }
        #endregion
    }
}

/*
 * Counts the files and sums their lengths for the given folders and files by walking whatever the
 * injected enumerator yields. It checks the token given to the constructor for cancellation as it
 * goes, so a long walk can be stopped.
 */
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.SharedContext.Logging;
using System.Threading;

namespace VALSAFEN.Client.Core.Engine
{
    public class FileSizeCalculator : IFileSizeCalculator
    {
        private readonly IFileEnumerator enumerator;

        private readonly CancellationToken cancel;

        public FileSizeCalculator(IFileEnumerator enumerator, CancellationToken cancel)
        {
            this.cancel = cancel;
            this.enumerator = enumerator;
        }

        public Total CalculateTotal(string[] folders, string[] files)
        {
            long count = 0;
            long size = 0;


            foreach (FileEntry fileEntry in this.enumerator.Enumerate(folders, files))
            {
                count++;
                size += fileEntry.Length;

                // Cancellation is only checked on every tenth entry, so up to nine more entries
                // can be counted after a request before OperationCanceledException is thrown.
                if ((count % 10) == 0)
                {
                    if (this.cancel.IsCancellationRequested)
                    {
                        this.cancel.ThrowIfCancellationRequested();
                    }
                }
            }

            return new Total(count, size);
        }
    }
}

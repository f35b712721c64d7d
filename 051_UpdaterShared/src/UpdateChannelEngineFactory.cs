/*
 * Prepares the engine used by the update wrappers. It copies Updater.exe from the application
 * folder to a per-product file in a temp "Updater" folder, retrying while the copy fails, and
 * wraps that copy in an UpdaterApplicationWrapper, which runs it and deletes it on dispose. It
 * also reads the updater's product version from the original executable.
 */
using System;

using VALSAFEN.SharedContext.Logging;
using Operations;
using Operations.Logger;

using System.Diagnostics;

using System.IO;
using System.Threading;

namespace Updater.Shared
{
    public static class UpdateChannelEngineFactory
    {
        static readonly string UpdaterEnginePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe");

        static readonly string TempUpdaterFolder = Path.Combine(Path.GetTempPath(), "Updater");

        static readonly TimeSpan WaitBeforeUpdaterBusyTimeout = TimeSpan.FromMinutes(10);

        static readonly TimeSpan WaitBeforeUpdaterBusyRetryTimeout = TimeSpan.FromSeconds(30);

        internal static IUpdateChannelEngine GetUpdateEngine(Uri baseUri, string productName)
        {
            using (var operation =
                AppDomain.CurrentDomain.Operation())
            {
                Directory.CreateDirectory(TempUpdaterFolder);
                // For product name "Backup" the copy is "<temp>\Updater\Backup_Updater.exe", so
                // each product gets its own copy and engines for different products do not
                // overwrite one another.
                var tempUpdaterPath = Path.Combine(TempUpdaterFolder, productName + "_Updater.exe");

                var copyWatch = Stopwatch.StartNew();
                while (true)
                {
                    try
                    {
                        // Overwriting fails with IOException while the target file is in use, for
                        // example while a copy started earlier is still running; that case is
                        // retried.
                        File.Copy(UpdaterEnginePath, tempUpdaterPath, true);
                        break;
                    }
                    catch (IOException)
                    {
                        // Retries go on for ten minutes from the first attempt; after that the
                        // last IOException is rethrown to the caller.
                        if (copyWatch.Elapsed < WaitBeforeUpdaterBusyTimeout)
                        {
                            operation.Warn($"Updater is busy now. Sleeping for {WaitBeforeUpdaterBusyRetryTimeout}.");
                            // The sleep is a literal 30000 ms, the same 30 seconds that the
                            // warning reports.
                            Thread.Sleep(30000);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                return new UpdaterApplicationWrapper(baseUri, productName, tempUpdaterPath);
            }
        }

        public static Version GetUpdaterVersion()
        {
            // Version.Parse throws if the executable's ProductVersion is missing or is not in
            // version form.
            return Version.Parse(FileVersionInfo.GetVersionInfo(UpdaterEnginePath).ProductVersion);
        }
    }
}

/*
 * Writes each flushed batch to a single file in the given directory, keeping up to 20 recent
 * entries through the base class. The file is reopened for every flush, and is appended to or
 * overwritten depending on its current size.
 */
namespace VALSAFEN.Client.Core.Logging
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public class FileLogger : BufferedLogger
    {
        private readonly string outputFilePath;
        private readonly object thisLock = new object();

        public FileLogger(string outputDir, string outputFileName, LogLevel logLevel)
            : base(logLevel, 20)
        {
            // An empty name is also rejected, and ArgumentNullException is thrown for it.
            if (string.IsNullOrEmpty(outputDir)) throw new ArgumentNullException("outputDir");
            if (string.IsNullOrEmpty(outputFileName)) throw new ArgumentNullException("outputFileName");

            if (!Directory.Exists(outputDir)) Directory.CreateDirectory(outputDir);
            outputFilePath = Path.Combine(outputDir, outputFileName);
        }

        protected override void Flush(Queue<Tuple<LogLevel, string, int, DateTime>> messages)
        {
            var logInfo = new FileInfo(outputFilePath);
            // A missing file, or one of 2,097,152 bytes or more, is opened in overwrite mode, so
            // its earlier contents are lost.
            var append = logInfo.Exists && logInfo.Length < 2097152; // If the file > 2MB, recreate it again

            lock (thisLock)
            {
                using (var sw = new StreamWriter(outputFilePath, append, Encoding.Default))
                {
                    // Empties the queue, so the entries written here are not passed to the next
                    // flush.
                    while (messages.Count > 0)
                    {
                        var msg = messages.Dequeue();
                        // Produces lines such as "[03:15:42.250][P7][Error] text", with a 12-hour
                        // clock and the thread id after P.
                        var message = string.Format("[{0}][P{1}][{2}] {3}", msg.Item4.ToString("hh:mm:ss.fff"), msg.Item3, msg.Item1, msg.Item2);
                        sw.WriteLine(message);
                    }
                }
            }
        }
    }
}

/*
 * Writes BufferedLogger entries to one file in a given folder, buffering up to 50 entries. The
 * constructor creates the folder. Each Flush drains the whole queue into the file under its own
 * lock. It appends while the file is below 8 MB and otherwise overwrites it, which roughly bounds
 * the file size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Logging
{
    internal class FileLogger : BufferedLogger
    {
        #region Private Variables

        private readonly object _locker = new object();
        private readonly string _logFilePath;

        #endregion

        public FileLogger(string outputDir, string outputFileName, LogLvlContract logLevel)
            : base(logLevel, 50)
        {
            Guard.AgainstNullOrEmpty(outputDir, "outputDir");
            Guard.AgainstNullOrEmpty(outputFileName, "outputFileName");
            Directory.CreateDirectory(outputDir);
            _logFilePath = Path.Combine(outputDir, outputFileName);
        }

        protected override void Flush(Queue<Tuple<LogLvlContract, string, int, DateTime>> messages)
        {
            var fileInformation = new FileInfo(_logFilePath);
            // A missing file, or one that has reached 8 MB, is opened with append false; the file
            // is then created or truncated, and writing starts fresh.
            bool append = fileInformation.Exists && fileInformation.Length < 8 * 1024 * 1024; // 8Mb

            lock (_locker)
            {
                using (var stream = new StreamWriter(_logFilePath, append, Encoding.UTF8))
                {
                    while (messages.Count > 0)
                    {
                        var message = messages.Dequeue();

                        // Each line holds the time in yy-MM-dd HH:mm:ss form, then the thread id
                        // and the level, each left-aligned and padded to five characters, then the
                        // message.
                        string content = string.Format("{0:yy-MM-dd HH:mm:ss} [{1,-5}] [{2,-5}] {3}", message.Item4, message.Item3, message.Item1, message.Item2);
                        stream.WriteLine(content);
                    }
                }
            }
        }
    }
}

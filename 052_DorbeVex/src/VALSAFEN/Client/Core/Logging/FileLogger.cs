/*
 * Writes buffered log entries as text lines to one file, draining the whole queue on each flush so
 * every entry is written once. Before each write the file size is checked. Below 8388608 bytes (8
 * MiB) the file is appended to; at or above that size, or when the file is missing, it is created
 * afresh and earlier content is discarded. The base class gets a buffer of 50 entries, so up to 49
 * earlier entries of disabled levels can precede an enabled one in the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Logging
{
    /// <summary>
    /// Buffered File Logging
    /// </summary>
    public class FileLogger : BufferedLogger
    {
        private readonly string _logFilePath;
        /// <summary>
        /// Separate lock around file writes; the base class already calls Flush while holding its
        /// own queue lock.
        /// </summary>
        private readonly object _writeInProgress = new object();


        protected override void Flush(Queue<Tuple<LogLevel, string, int, DateTime>> queue)
        {
            bool lockTaken = false;

            try
            {
                System.Threading.Monitor.Enter(_writeInProgress, ref lockTaken);


                //Check file size
                var info = new FileInfo(_logFilePath);
                // When this is false, StreamWriter is opened with append false and truncates the
                // file, so the log restarts rather than moving on to a new file.
                bool appendToFile = (info.Exists && info.Length < 8388608);

                using (var file = new StreamWriter(_logFilePath, appendToFile, Encoding.Default))
                {
                    while (queue.Count > 0)
                    {
                        var currentLogMessage = queue.Dequeue();

                        // Columns are timestamp to milliseconds, thread id, level name and
                        // message, separated by two spaces.
                        string logString = string.Format("{0}  {1}  {2}  {3}",
                            currentLogMessage.Item4.ToString("yyyy-MM-dd HH:mm:ss.fff"),  // date
                            currentLogMessage.Item3,                                      // Thread Id
                            currentLogMessage.Item1,                                      // Logleverl
                            currentLogMessage.Item2                                       // Message
                            );

                        file.WriteLine(logString);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(_writeInProgress);
                }
            }
        }

        public FileLogger(string path, string fileName, LogLevel loglevel)
            : base(loglevel, 50)
        {
            // Empty strings are reported with ArgumentNullException too, not only null.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            
                // The directory is created in the constructor, so a path that can't be created
                // fails here rather than at the first flush.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                _logFilePath = Path.Combine(path, fileName);
          
        }
    }
}

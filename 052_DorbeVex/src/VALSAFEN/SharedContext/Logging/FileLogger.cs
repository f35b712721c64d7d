/*
 * Writes buffered log entries to one text file and keeps 50 entries as context through the base
 * class. Flush drains the queue into the file, one formatted line per entry, appending while the
 * file is under 8 MB and starting it afresh otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VALSAFEN.Client.Core.Logging;

namespace Operations.Logger
{
  public class FileLogger : BufferedLogger
  {
    private readonly string mLogFilename;
    private readonly object mFileLock = new object();


    public FileLogger (string logFolder, string logFilename, LogLevel level = LogLevel.Full) : base (level, 50)
    {
      Guard.AgainstNullOrEmpty (logFolder, "logFolder");
      Guard.AgainstNullOrEmpty (logFilename, "logFilename");

      // Creating a folder that already exists does nothing, so repeated construction with the same
      // folder works.
      Directory.CreateDirectory (logFolder);
      mLogFilename = Path.Combine(logFolder, logFilename);
    }

    protected override void Flush(Queue<Tuple<LogLevel, string, int, DateTime>> buffer)
    {
      FileInfo fileInfo = new FileInfo (mLogFilename);
      // At 8 MB or more the writer opens with append false, which truncates the file, so older
      // lines are lost rather than rotated.
      var append = fileInfo.Exists && fileInfo.Length < 8 * 1024 * 1024; // Only Append if the file exists and less than 8 MB
      lock (mFileLock)
      {
        using (StreamWriter sw = new StreamWriter (mLogFilename, append, Encoding.Default))
        {
          while (buffer.Count > 0)
          {
            Tuple<LogLevel, string, int, DateTime> entry = buffer.Dequeue ();

            // Each line is the timestamp, the thread id in brackets, the level name left-aligned
            // in five columns, then the message.
            string logEntry = string.Format ("{0} [{1}] {2,-5}: {3}", entry.Item4, entry.Item3, entry.Item1, entry.Item2);
            sw.WriteLine (logEntry);
          }
        }
      }
    }
  }
}

using System;
using System.IO;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    /// <summary>
    /// Reads a file's byte size and last-write time through AlphaFS rather than <c>System.IO</c>.
    /// </summary>
    public sealed class FileSystemFacts : IFileFacts
    {
        public FileFactsAnswer Read(string path, out long sizeBytes, out DateTime modifyDateUtc)
        {
            sizeBytes = 0;
            modifyDateUtc = default(DateTime);
            try
            {
                var info = new Alphaleonis.Win32.Filesystem.FileInfo(path);
                if (!info.Exists)
                {
                    // A file that does not exist is checked again here to tell "missing" apart
                    // from "cannot read".
                    return WhyNot(path);
                }
                sizeBytes = info.Length;
                modifyDateUtc = info.LastWriteTimeUtc;
                return FileFactsAnswer.Present;
            }
            catch (Exception)
            {
                // Any exception while reading the file's facts is reported as Unreadable, and the
                // out values stay 0 and default.
                return FileFactsAnswer.Unreadable;
            }
        }

        private static FileFactsAnswer WhyNot(string path)
        {
            // "Exists false" collapses "never existed", "access refused" and "the parent denied us" into one
            // shape. Ask for the attributes directly to tell a missing file from an unreadable one.
            try
            {
                // If the attributes can be read, the path exists but is not a file, which this
                // code reports as Absent.
                Alphaleonis.Win32.Filesystem.File.GetAttributes(path);
                return FileFactsAnswer.Absent;
            }
            catch (FileNotFoundException)
            {
                return FileFactsAnswer.Absent;
            }
            catch (DirectoryNotFoundException)
            {
                return FileFactsAnswer.Absent;
            }
            catch (Exception)
            {
                return FileFactsAnswer.Unreadable;
            }
        }
    }
}

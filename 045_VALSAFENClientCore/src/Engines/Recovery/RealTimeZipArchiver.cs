using System;
using System.IO;
using Ionic.Zip;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// Zip archiver on DotNetZip that extracts while the archive is still being read, so a
    /// download or a local backup file can be unzipped as it streams in.
    /// </summary>
    public class RealTimeZipArchiver : IArchiver
    {
        private const int BufferSize = 81920;

        public event Action<long, long> Progress;

        public void CompressFile(string initialFile, string finalFile)
        {
            using (var zip = new ZipFile())
            {
                zip.AddFile(initialFile, string.Empty);
                zip.Save(finalFile);
            }
        }

        public void ExtractFile(string initialFile, string finalDirectory)
        {
            using (var stream = File.OpenRead(initialFile))
            {
                ExtractFromStream(stream, finalDirectory, stream.Length);
            }
        }

        /// <summary>
        /// Writes every entry under finalDirectory, replacing files that are there. Progress counts
        /// the unzipped bytes written and is raised only when size is known.
        /// </summary>
        public void ExtractFromStream(Stream stream, string finalDirectory, long size = 0)
        {
            // DotNetZip's ZipInputStream looks for each next entry by position and seeking, which a
            // decrypting stream cannot do: such a stream is first copied to a temporary file.
            if (!stream.CanSeek)
            {
                string tempFile = Path.GetTempFileName();
                try
                {
                    using (var file = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite))
                    {
                        stream.CopyTo(file);
                        file.Position = 0;
                        ExtractFromStream(file, finalDirectory, size);
                    }
                }
                finally
                {
                    File.Delete(tempFile);
                }
                return;
            }
            Directory.CreateDirectory(finalDirectory);
            long written = 0;
            var buffer = new byte[BufferSize];
            using (var zip = new ZipInputStream(stream, true))
            {
                ZipEntry entry;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    string target = Path.Combine(finalDirectory, entry.FileName.Replace('/', Path.DirectorySeparatorChar));
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    string dir = Path.GetDirectoryName(target);
                    if (!string.IsNullOrEmpty(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    using (var output = File.Create(target))
                    {
                        int read;
                        while ((read = zip.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            written += read;
                            if (size > 0)
                            {
                                Progress?.Invoke(written, size);
                            }
                        }
                    }
                }
            }
        }
    }
}

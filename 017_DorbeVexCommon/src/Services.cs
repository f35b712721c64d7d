using System;
using System.IO;
using System.Text;
using VALSAFEN.Client.Core.Settings;

namespace DorbeVex.Common
{
    /// <summary>
    /// The install and data folders that AppSettings builds its paths on.
    /// </summary>
    public static class Services
    {
        /// <summary>
        /// The folder the client is installed in (ValleLin.exe.config, Images, packages beside it).
        /// </summary>
        public static string VALSAFENApplicationPath
        {
            get { return ApplicationSettings.ApplicationFolder; }
        }

        /// <summary>
        /// The product's folder under the common application data, where Logs and Temp go when the
        /// configured path cannot be used.
        /// </summary>
        public static string GetCommonPath(string path)
        {
            return ApplicationSettings.CommonApplicationDataFolder;
        }

        /// <summary>
        /// Writes source with its %NAME% environment variables replaced into destination, at most
        /// size characters.
        /// </summary>
        public static void ExpandEnvironmentStrings(string source, StringBuilder destination, int size)
        {
            string expanded = Environment.ExpandEnvironmentVariables(source ?? string.Empty);
            destination.Append(expanded.Length > size ? expanded.Substring(0, size) : expanded);
        }

        private static readonly Random random = new Random();

        /// <summary>
        /// A random moment from start up to finish (the spread of scheduled runs over a window).
        /// </summary>
        public static DateTime GetRandomTime(DateTime start, DateTime finish)
        {
            lock (random)
                return start.AddTicks((long)(random.NextDouble() * (finish - start).Ticks));
        }

        /// <summary>
        /// Creates the folder when it is missing; false when it cannot be created.
        /// </summary>
        public static bool CreatePathIfNotExist(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return Directory.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

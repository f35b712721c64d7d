/*
 * Starts ValleLin.exe from this assembly's folder, with that folder as its working directory; if
 * that fails, it appends the error message to a temp-folder log named after this assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace ValleLinLauncher
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            try
            {
                // The folder comes from the assembly's location, not the current directory, so
                // launching works from any shortcut.
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var psi = new ProcessStartInfo(Path.Combine(dir, "ValleLin.exe"))
                {
                    WorkingDirectory = dir
                };
                // Main does not wait for the started process.
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                // Append the error message to a log file in the temp folder
                try
                {
                    // For example, ValleLinLauncher.exe logs to ValleLinLauncher.exe.txt.
                    string logName = Path.GetFileName(Assembly.GetExecutingAssembly().Location) + ".txt";
                    File.AppendAllText(Path.Combine(Path.GetTempPath(), logName), ex.Message);
                }
                catch { }
            }
        }
    }
}

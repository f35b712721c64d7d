// Stands for the native xdelta engine that the client calls through DorbeVex.Client.Library.Pinvoke
// (it ships as xd.exe/xdelta beside the program): CreateDelta and ApplyDelta, returning the engine's
// result code, 0 for success. Here they hand on to the xdelta3 program (Debian package xdelta3);
// where it is not installed the result is -1, which the callers treat as a failed delta.
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace DorbeVex.Client.Library.Pinvoke
{
    public static class Xdelta
    {
        public static int CreateDelta(string baseLine, string newVersion, string delta)
        {
            return Run("-e -f -s", baseLine, newVersion, delta);
        }

        public static int ApplyDelta(string delta, string baseLine, string output)
        {
            return Run("-d -f -s", baseLine, delta, output);
        }

        private static int Run(string mode, string source, string input, string output)
        {
            var info = new ProcessStartInfo("xdelta3", $"{mode} \"{source}\" \"{input}\" \"{output}\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            try
            {
                using (var process = Process.Start(info))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Win32Exception)
            {
                return -1;
            }
        }
    }
}

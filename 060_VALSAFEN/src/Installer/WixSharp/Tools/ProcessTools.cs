/*
 * Runs an external program without a window and captures its standard output and error. Both
 * streams are echoed to the console, and a caller-supplied predicate per stream decides whether
 * that text should raise an InstallerCreatorException.
 */
using System;
using System.Diagnostics;
using VALSAFEN.Installer.WixSharp.Exceptions;

namespace VALSAFEN.Installer.WixSharp.Tools
{
    public static class ProcessTools
    {
        /// <summary>
        /// A null predicate never throws. Standard error is tested before standard output, so when
        /// both predicates would throw, the error text is the one raised.
        /// </summary>
        public static void Execute(string fileName, Func<string, bool> throwOutput, Func<string, bool> throwError, string commandLine)
        {
            var processStartInfo = new ProcessStartInfo(fileName)
                                   {
                                           Arguments = commandLine,
                                           CreateNoWindow = true,
                                           UseShellExecute = false,
                                           RedirectStandardOutput = true,
                                           RedirectStandardError = true,
                                   };

            Console.WriteLine(processStartInfo.FileName);
            var process = Process.Start(processStartInfo);

            // Standard error is read asynchronously while standard output is read to the end
            // synchronously. This way neither redirected pipe can fill up and stall the child
            // while the other is being drained.
            var errOutputTask = process?.StandardError.ReadToEndAsync();
            var output = process?.StandardOutput.ReadToEnd();
            var errOutput = errOutputTask?.Result;
            process?.WaitForExit();

            if(!string.IsNullOrEmpty(errOutput))
            {
                Console.WriteLine(@"ErrOutput: " + errOutput);
                if(throwError?.Invoke(errOutput) == true)
                    throw new InstallerCreatorException(errOutput);
            }

            if(!string.IsNullOrEmpty(output))
            {
                Console.WriteLine(@"Output: " + output);

                if(throwOutput?.Invoke(output) == true)
                    throw new InstallerCreatorException(output);
            }
        }
    }
}

/*
 * Writes script text to a new temporary .sh file and runs it with an interpreter, /bin/sh by
 * default, passing the file's path as the only argument. Standard output and standard error are
 * merged line by line into an in-memory stream, and the exit code is saved. Each Run replaces the
 * previous temp file and output stream. Dispose deletes the file and the output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Jalderia.ObjectModel
{
	public class ScriptRunner : IDisposable
	{
	    private const string DefaultInterpreter = "/bin/sh";
        private string script;
		private string pathToScriptFile;
		private bool isScriptChanged = true;

		public ScriptRunner()
        {
	        Interpreter = DefaultInterpreter;
		}

		public ScriptRunner(string script)
        {
	        Interpreter = DefaultInterpreter;
	        Script = script;
		}

	    public string Interpreter { get; set; }

	    /// <summary>
	    /// The setter turns CRLF into LF and so throws NullReferenceException for a null script.
	    /// </summary>
	    public string Script
		{
			get
			{
				return script;
			}
			set
			{
				script = value;
				PostProcessScript();
				isScriptChanged = true;
			}
		}

		/// <summary>
		///     Contains both standard output and standard error of script execution.
		/// </summary>
		public MemoryStream ScriptOutput { get; private set; }

		public int ExitCode { get; private set; }

		/// <summary>
		/// Runs a script.
		/// Returns its exit code.
		/// </summary>
		public int Run()
		{
			// Deletes any earlier temp file and writes the current script to a new one.
			SaveScriptToFile();

            string arguments = pathToScriptFile;
		    
            if (ScriptOutput != null)
		    {
		        // An output stream a caller got from an earlier Run is disposed here and can no
		        // longer be read.
		        ScriptOutput.Dispose();    
		    }

            ScriptOutput = new MemoryStream();
            // The writer is never disposed, because disposing a StreamWriter also closes
            // ScriptOutput.
            var writer = new StreamWriter(ScriptOutput);

            var process = new Process()
            {
				StartInfo =
				{
                    FileName = Interpreter,
                    Arguments= arguments,
					UseShellExecute = false,
					RedirectStandardError = true,
					RedirectStandardOutput = true,
				}
            };

            process.Start();

            // Both pipes are read at the same time, so neither buffer fills up and stalls the
            // child process. The lock keeps lines whole, and lines from the two streams land in
            // the order they arrive.
            System.Threading.Tasks.Task readStdOutTask = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                while (!process.StandardOutput.EndOfStream)
                {
                    string line = process.StandardOutput.ReadLine();
                    lock (writer)
                    {
                        writer.WriteLine(line);
                    }
                }
            });

            System.Threading.Tasks.Task readStdErrTask = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                while (!process.StandardError.EndOfStream)
                {
                    string line = process.StandardError.ReadLine();
                    lock (writer)
                    {
                        writer.WriteLine(line);
                    }
                }
            });

            // Waiting for both reader tasks after the process exits makes sure every line has been
            // written before Flush. Position is then reset so callers read from the start.
            process.WaitForExit();
            readStdOutTask.Wait();
            readStdErrTask.Wait();

            writer.Flush();
            ScriptOutput.Position = 0;

		    ExitCode = process.ExitCode;
		    return process.ExitCode;
		}

		public void Dispose()
		{
			DeleteScriptFileIfExists();
            if (ScriptOutput != null)
            {
                ScriptOutput.Dispose();
            }
		}

		private void SaveScriptToFile()
		{
			if (!isScriptChanged)
		    {
		        return;
		    }

		    DeleteScriptFileIfExists();
			string pathToTempDirectory = Path.GetTempPath();
		    // The GUID in the name keeps FileMode.CreateNew from failing because a file with that
		    // name already exists.
		    string scriptFileName = string.Format("jalderia_script_{0}.sh", Guid.NewGuid());
			string pathToScriptFile = Path.Combine(pathToTempDirectory, scriptFileName);
			using (var fileStream = new FileStream(pathToScriptFile, FileMode.CreateNew))
			{
				using (var fileWriter = new StreamWriter(fileStream))
				{
					fileWriter.Write(script);
				}
			}
			this.pathToScriptFile = pathToScriptFile;
		}

		private void PostProcessScript()
		{
			script = script.Replace("\r\n", "\n");
		}

		private void DeleteScriptFileIfExists()
		{
			if (!string.IsNullOrEmpty(pathToScriptFile))
			{
				File.Delete(pathToScriptFile);
				pathToScriptFile = null;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Logging;

namespace Updater.Logging
{
	/// <summary>
	/// The updater's log. It is written to the updater's standard output, which the application that started the
	/// updater reads line by line and copies into its own log; the progress, HasUpdate and Verdict lines travel
	/// on the same output.
	/// </summary>
	internal class UpdaterLog : BufferedLogger, IUpdaterLog
	{
		private readonly TextWriter _output;

		public UpdaterLog(TextWriter output, LogLvlContract logLevel)
			: base(logLevel, 50)
		{
			_output = output;
		}

		public UpdaterOperation Operation(LogLvlContract logLevel = LogLvlContract.Info, [CallerMemberName] string name = null)
		{
			return new UpdaterOperation(this, logLevel, name);
		}

		public UpdaterOperation OperationDebug([CallerMemberName] string name = null)
		{
			return Operation(LogLvlContract.Debug, name);
		}

		protected override void Flush(Queue<Tuple<LogLvlContract, string, int, DateTime>> messages)
		{
			lock (_output)
			{
				while (messages.Count > 0)
				{
					var message = messages.Dequeue();
					_output.WriteLine("{0:yy-MM-dd HH:mm:ss} [{1,-5}] [{2,-5}] {3}", message.Item4, message.Item3, message.Item1, message.Item2);
				}
			}
		}
	}
}

using System;
using System.Diagnostics;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Logging;

namespace Updater.Logging
{
	/// <summary>
	/// One timed step of an updater run: logged when it starts, and with its duration when it is disposed.
	/// </summary>
	internal sealed class UpdaterOperation : IDisposable
	{
		private readonly ILog _log;
		private readonly LogLvlContract _logLevel;
		private readonly string _name;
		private readonly Stopwatch _watch = Stopwatch.StartNew();

		public UpdaterOperation(ILog log, LogLvlContract logLevel, string name)
		{
			_log = log;
			_logLevel = logLevel;
			_name = name;
			_log.Write(_logLevel, "{0} started", _name);
		}

		public void Error(Exception exception)
		{
			_log.Error(exception, "{0} failed", _name);
		}

		public void Dispose()
		{
			_log.Write(_logLevel, "{0} finished in {1} ms", _name, _watch.ElapsedMilliseconds);
		}
	}
}

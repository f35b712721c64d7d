/*
 * Writes operation starts, finishes and published messages as TeamCity service messages that open
 * and close log blocks. It prefixes other messages with the source object's type name.
 */
using System;
using Operations.Logger;

namespace Operations
{
	public class TeamCityOperationMessageFormatter : OperationMessageFormatter
	{
		public TeamCityOperationMessageFormatter()
		{
		}

		public override string Start(string operationName)
		{
			// The operation name is inserted between the quotes as is.
			var result = $"##teamcity[blockOpened name='{operationName}']";
			return result;
		}

		public override string Finish(string operationName)
		{
			var result = $"##teamcity[blockClosed name='{operationName}']";
			return result;
		}

		public override string Publish(string operationName)
		{
			var result = $"##teamcity[message text='{operationName}']";
			return result;
		}

		public override string GetMessage(object o, string message)
		{
			return $"[{o.GetType().Name}] {message}";
		}


		public override ILog GetLog(object args)
		{
			// The argument is not used; every call returns the shared TeamCity operation log.
			var log = Context.I.LogManager.GetLog(SharedConstants.OperationTeamCityLogName);
			return log;
		}
	}
}

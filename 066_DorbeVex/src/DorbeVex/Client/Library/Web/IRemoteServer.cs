/*
 * Base for remote servers: a name, a username, and events for the start and end of maintenance.
 */
using System;

namespace DorbeVex.Client.Library.Web {
	public interface IRemoteServer {
		event EventHandler MaintenanceStarted;
		event EventHandler MaintenanceCompleted;

		string Name { get; }

		string Username { get; }

	}
}

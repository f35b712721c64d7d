/*
 * Writes entries to the Windows event log, and checks for or creates the event source that entries
 * need before they are written.
 */
using System.Diagnostics;

namespace VALSAFEN.Client.Core.Logging.SystemLogging
{
    public interface ISystemEntryWriter
    {
        void WriteEntry(string source, string message, EventLogEntryType type, SystemEventId eventId);

        bool SourceExists(string source);

        void CreateEventSource(string source);
    }
}

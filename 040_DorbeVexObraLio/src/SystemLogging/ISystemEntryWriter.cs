/*
 * Defines system event ids and a writer that checks for, creates and writes to event log sources.
 */
using System.Diagnostics;

namespace DorbeVex.ObraLio.SystemLogging
{
    public enum SystemEventId
    {
        /// <summary>
        /// StartId is 1 and later members count up from it, so NoInternetId is 6.
        /// </summary>
        StartId = 1,
        CancelId,
        FailId,
        CompletedWithErrorsId,
        SuccessId,
        NoInternetId
    }

    public interface ISystemEntryWriter
    {
        void WriteEntry(string source, string message, EventLogEntryType type, SystemEventId eventId);

        bool SourceExists(string source);

        void CreateEventSource(string source);
    }
}

/*
 * Captures Windows event log entries within a time window and writes them as XML to a file.
 * WriteLogs reads the Application and System logs, wraps each as a JalderiaEventLog holding only
 * entries strictly inside the window, and serializes the list with XmlSerializer. The entry type
 * copies each EventLogEntry field into settable properties, and both types keep public
 * parameterless constructors, which XmlSerializer needs to handle them. Errors during reading or
 * serialization are swallowed, leaving the target file empty.
 */
namespace Jalderia.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    public class JalderiaEventLog
    {
        public JalderiaEventLog(IEnumerable<EventLogEntry> entries, string name, DateTime dateFrom, DateTime dateTo)
        {
            LogName = name;
            DateFrom = dateFrom;
            DateTo = dateTo;

            Entries = new List<JalderiaEventLogEntry>();
            // Every entry of the source is enumerated, so the cost grows with the whole log, not
            // the window.
            foreach (var item in entries)
            {
                // Both bounds are exclusive: with a window of 10:00 to 11:00, entries generated
                // exactly at 10:00 or 11:00 are left out.
                if (item.TimeGenerated > dateFrom && item.TimeGenerated < dateTo)
                {
                    Entries.Add(new JalderiaEventLogEntry(item));
                }
            }
        }

        public JalderiaEventLog() {}

        public string LogName { get; set; }

        public List<JalderiaEventLogEntry> Entries { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }
    }

    public class JalderiaEventLogEntry
    {
        public JalderiaEventLogEntry(EventLogEntry entry)
        {
            Category = entry.Category;
            Data = entry.Data;
            Index = entry.Index;
            // Cast by numeric value, so JalderiaEventLogEntryType must keep the same values as
            // EventLogEntryType.
            EntryType = (JalderiaEventLogEntryType)entry.EntryType;
            InstanceId = entry.InstanceId;
            MachineName = entry.MachineName;
            Message = entry.Message;
            Source = entry.Source;
            UserName = entry.UserName;
            TimeGenerated = entry.TimeGenerated;
            TimeWritten = entry.TimeWritten;
        }

        public JalderiaEventLogEntry() { }

        public string Category { get; set; }
        public byte[] Data { get; set; }
        public int Index { get; set; }
        public JalderiaEventLogEntryType EntryType { get; set; }
        public long InstanceId { get; set; }
        public string MachineName { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public string UserName { get; set; }
        public DateTime TimeGenerated { get; set; }
        public DateTime TimeWritten { get; set; }

        public static string Serialize(object obj)
        {
            // The serializer is built for the runtime type, so a List<JalderiaEventLog> is written with
            // its nested entries.
            var ser = new XmlSerializer(obj.GetType());
            using (var stream = new MemoryStream())
            {
                var str = string.Empty;
                // Any serialization error is swallowed and an empty string returned.
                try
                {
                    ser.Serialize(stream, obj);
                    // Rewinds so the reader starts at the beginning of what was just written.
                    stream.Position = 0;
                    using (var sr = new StreamReader(stream))
                    {
                        str = sr.ReadToEnd();
                    }
                }
                catch{}

                return str;
            }
        }

        public static void WriteLogs(DateTime dateFrom, DateTime dateTo, string fileName)
        {
            // The file is created or overwritten before any log is read, so it exists even when
            // nothing is written.
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                try
                {
                    var eventLogs = new List<JalderiaEventLog>();
                    foreach (var itemLog in new[] { "Application", "System" })
                    {
                        using (var eventLog = new EventLog(itemLog))
                        {
                            // Entries are filtered inside the constructor, before the EventLog is
                            // disposed.
                            eventLogs.Add(new JalderiaEventLog(eventLog.Entries.Cast<EventLogEntry>(), itemLog, dateFrom, dateTo));
                        }
                    }

                    {
                        var jalderiaBlackBox = Serialize(eventLogs);
                        // Nothing is written when serialization produced no text.
                        if (!string.IsNullOrWhiteSpace(jalderiaBlackBox))
                        {
                            writer.WriteLine(jalderiaBlackBox);
                        }
                    }
                }
                catch{}
            }
        }
    }
}

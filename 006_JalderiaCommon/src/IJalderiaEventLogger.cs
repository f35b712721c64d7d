/*
 * Records events, returning a long for each one logged, and formats an event's message for a given
 * culture. The seven LogEvent overloads differ in how they name the context: target and policy as
 * names or as Guid ids, optionally with a storage id and name or a nullable task timing and task
 * id, or ids plus a policy name. Every overload ends with the same severity, type, Hashtable data,
 * attachment file list, JalderiaEventId and params arguments.
 */
using System;
using System.Collections;
using System.Globalization;

using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaEventLogger
    {
        /// <summary>
        /// parameters is a params array, so trailing values can be listed directly. When none are
        /// given, the implementation receives an empty array rather than null.
        /// </summary>
        long LogEvent(JalderiaComponentFlag componentFlag, JalderiaComponentSource componentSource,
                string targetName, string policyName, JalderiaEventSeverity severity,
                JalderiaEventType type, Hashtable data, string[] attachmentFiles, JalderiaEventId eventId, params object[] parameters);

        long LogEvent(JalderiaComponentFlag componentFlag, JalderiaComponentSource componentSource,
        string targetName, string policyName, Guid storageId, string storageName, JalderiaEventSeverity severity,
        JalderiaEventType type, Hashtable data, string[] attachmentFiles, JalderiaEventId eventId, params object[] parameters);

        long LogEvent(JalderiaComponentFlag componentFlag, JalderiaComponentSource componentSource,
        Guid targetId, Guid policyId, JalderiaEventSeverity severity,
        JalderiaEventType type, Hashtable data, string[] attachmentFiles, JalderiaEventId eventId, params object[] parameters);
            
        /// <summary>
        /// taskTiming and taskId are nullable, so callers without a task can pass null for both.
        /// </summary>
        long LogEvent(JalderiaComponentFlag componentFlag, JalderiaComponentSource componentSource,
        string targetName, string policyName, DateTime? taskTiming, Guid? taskId,
        JalderiaEventSeverity severity, JalderiaEventType type, Hashtable data, string[] attachmentFiles,
                JalderiaEventId eventId, params object[] parameters);

        long LogEvent(JalderiaComponentFlag componentFlag, JalderiaComponentSource componentSource,
        string targetName, string policyName,
        Guid storageId, string storageName,
        DateTime? taskTiming, Guid? taskId,
                JalderiaEventSeverity severity, JalderiaEventType type, Hashtable data, string[] attachmentFiles,
        JalderiaEventId eventId, params object[] parameters);

        long LogEvent(JalderiaComponentFlag componentFlag, JalderiaComponentSource componentSource,
        Guid targetId, Guid policyId,
        DateTime? taskTiming, Guid? taskId,
        JalderiaEventSeverity severity, JalderiaEventType type, Hashtable data, string[] attachmentFiles,
        JalderiaEventId eventId, params object[] parameters);

        /// <summary>
        /// Takes the same JalderiaEventId and params pair as LogEvent, plus a CultureInfo, so a
        /// message can be rendered for a chosen culture.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        string FormatEventMessage(CultureInfo culture, JalderiaEventId eventId, params object[] parameters);

        long LogEvent(JalderiaComponentFlag componentFlag, JalderiaComponentSource componentSource,
                        Guid targetId, Guid policyId, string policyName,
                        DateTime? taskTiming, Guid? taskId,
                        JalderiaEventSeverity severity, JalderiaEventType type, Hashtable data, string[] attachmentFiles,
                        JalderiaEventId eventId, params object[] parameters);

    }
}

/*
 * Queries logged events, live or archived, by choosing fields, a typed filter and sort orders over
 * JalderiaEventField. It reads single events and their attachments, either as a Stream or into a
 * folder, and exposes a Logged event and the last event oid.
 */
using System.Collections.Generic;
using System.IO;

using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaEventManager
    {
        [AllowedRole(Permission.ReadOnly)]
        IList<JalderiaEventInfo> EnumEvents(
                JalderiaEventField[] fields, JalderiaSearchFilter<JalderiaEventField> filters, JalderiaSearchOrder<JalderiaEventField>[] orders);

        [AllowedRole(Permission.ReadOnly)]
        IList<JalderiaEventInfo> EnumArchivedEvents(
                JalderiaEventField[] fields, JalderiaSearchFilter<JalderiaEventField> filters, JalderiaSearchOrder<JalderiaEventField>[] orders);

        /// <summary>
        /// The event is passed by ref, so whatever the implementation assigns reaches the caller.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        bool GetEvent(ref JalderiaEventInfo eventInfo);

        [AllowedRole(Permission.ReadOnly)]
        Stream GetEventAttachmentStream(long eventOid);

        [AllowedRole(Permission.ReadOnly)]
        void GetEventAttachmentFiles(long eventOid, string destinationFolder);

        [AllowedRole(Permission.ReadOnly)]
        event JalderiaEventHandler Logged;

        [AllowedRole(Permission.ReadOnly)]
        long LastEventOid { get; }
    }
}

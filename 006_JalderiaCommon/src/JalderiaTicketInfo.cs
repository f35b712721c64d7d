/*
 * Serializable ticket state that pairs ticket and catalog ids with two status flags and three
 * Int32 counters.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaTicketInfo
    {
        public Guid ticketId;
        public Guid catalogId;
        public Boolean active;
        public Boolean invoked;
        public Int32  requested;
        public Int32  opened;
        public Int32  closed;
    }
}

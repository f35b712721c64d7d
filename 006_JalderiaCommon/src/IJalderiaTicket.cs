using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Ticket tied to a catalog. The caller is expected to dispose it.
    /// </summary>
    public interface IJalderiaTicket : IDisposable
    {
        /// <summary>
        /// Id that IJalderiaTicketPuncher.Punch takes.
        /// </summary>
        Guid TicketId { get; }
        Guid CatalogId { get; }
    }
}

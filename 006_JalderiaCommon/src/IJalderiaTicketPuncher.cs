/*
 * Declares Punch, which takes a ticket id such as IJalderiaTicket.TicketId.
 */
using System;

namespace Jalderia.Common
{
    public interface IJalderiaTicketPuncher
    {
        void Punch(Guid ticketId);
    }
}

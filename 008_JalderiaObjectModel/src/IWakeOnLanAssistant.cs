/*
 * Requests wake-up of a computer by id, with a force option and bool result.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel
{
    [RemotingShareInterface]
    public interface IWakeOnLanAssistant
    {
        bool WakeUp(Guid computerId, bool force);
    }
}

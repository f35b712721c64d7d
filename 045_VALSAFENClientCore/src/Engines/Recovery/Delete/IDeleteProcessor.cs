/*
 * Exposes the progress and finish events of a delete operation to subscribers.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Recovery.Delete
{
    public interface IDeleteProcessor
    {
        event FinishDeleteHandler Finish;
        event DeleteProgressHandler Progress;
    }
}

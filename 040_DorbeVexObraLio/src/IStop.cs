/*
 * Declares a single yes-or-no query that lets callers poll for cancellation.
 */
namespace DorbeVex.ObraLio
{
    using DorbeVex.ObraLio.Transfer;

    public interface IStop
    {
        bool IsCanceled();
    }
}

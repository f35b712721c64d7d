/*
 * Sleeps for the given number of milliseconds.
 */
namespace DorbeVex.Client.Library.Core.Throttling
{
    public interface IThreadSleeper
    {
        void Sleep( int milliseconds );
    }
}

/*
 * Outcome codes describing how a delete operation ended.
 */
namespace CalnoNo.Delete
{
    public enum DeleteResult
    {
        /// <summary>
        /// Unknown is the zero value, so an unassigned DeleteResult reads as Unknown.
        /// </summary>
        Unknown,
        Successfully,
        Aborted,
        FatalError
    }
}

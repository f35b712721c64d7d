/*
 * Parameterless delegate that returns a validation result as a bool.
 */
namespace DorbeVex.Client.Library.MVP.Presenters
{
    public delegate bool ValidationHandler();
}

using System;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// Thrown by CommandBinder.Bind when a component has no event of the required name.
    /// </summary>
    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string message) : base(message) { }
    }
}

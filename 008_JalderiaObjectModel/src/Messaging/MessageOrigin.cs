using System;

namespace Jalderia.ObjectModel.Messaging
{
    /// <summary>
    /// Flags describing where a message came from; Add is an alias of Create, so both equal 1.
    /// </summary>
    [Serializable()]
    [Flags]
    public enum MessageOrigin
    {
        None = 0,
        Create = 1,
        Update = 2,
        Delete = 4,
        Add = Create,
        Local = 8,
        Remote = 16,
        Error = 32,
    }
}

using System;

namespace VALSAFEN.Client.Core.Tools
{
    /// <summary>
    /// The time source behind <see cref="SystemClock"/>: the real clock or a fixed one.
    /// </summary>
    public interface IClock
    {
        DateTime Now { get; }

        DateTime UtcNow { get; }
    }
}

using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Open, Step and Close give the life cycle of one progress bar, matched by message id.
    /// </summary>
    [Serializable]
    public enum JalderiaProgressMessageType : uint
    {
        Open = 0,
        Close,
        Step
    };

    [Serializable]
    public struct JalderiaProgressMessage
    {
        /// <summary>
        /// Message id. Use it when multiple progress bars using same callback
        /// </summary>
        public UInt32 id;

        public string title;
        public JalderiaProgressMessageType type;
        /// <summary>
        /// Total and proceeded share one unit, so a fraction such as 50 of 200 reads as 25 percent.
        /// </summary>
        public UInt64 total;
        public UInt64 proceeded;
    };

    /// <summary>
    /// The callee reports its answer through the out result, which the caller reads after each
    /// message.
    /// </summary>
    public delegate void JalderiaProgressCallback(JalderiaProgressMessage progress, out JalderiaCallbackResult result);
}

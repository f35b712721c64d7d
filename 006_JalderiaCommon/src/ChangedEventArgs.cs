/*
 * Event payload holding a change type, the new data and, when the three-argument constructor is
 * used, the prior data.
 */
namespace Jalderia.Common
{
    using System;

    public class ChangedEventArgs<T> : EventArgs
    {
        public readonly ChangedEventType EventType;
        public readonly T Data;
        public readonly T DataBefore;

        /// <summary>
        /// False from the two-argument constructor, where DataBefore is just default(T).
        /// </summary>
        public readonly Boolean HasBeforeState;

        public ChangedEventArgs(ChangedEventType eventType, T data)
        {
            EventType = eventType;
            Data = data;
            DataBefore = default(T);
            HasBeforeState = false;
        }
        public ChangedEventArgs(ChangedEventType eventType, T data, T dataBefore)
        {
            EventType = eventType;
            Data = data;
            DataBefore = dataBefore;
            HasBeforeState = true;
        }
    }
}

using System;

namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// Visitor over a data unit tree. Containers and terminal units get separate callbacks.
    /// </summary>
    public interface IDataUnitEnumerator
    {
        /// <summary>
        /// The bool result lets the visitor say whether to descend into this container.
        /// </summary>
        bool OnContainerUnit(DataUnit unit);
        void OnTerminalUnit(DataUnit unit);
    }

    /// <summary>
    /// Reports a path that failed during enumeration, so the walk can go on.
    /// </summary>
    public delegate void DataUnitEnumerationExceptionHandler(string path, Exception e);
}

using System;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public enum TaskProgressType
    {
        None = 0x00,
        /// <summary>
        /// Overall has the value 1.
        /// </summary>
        Overall, // can be initialized before components are run
        Basic,
        Total = Overall,
    }
}

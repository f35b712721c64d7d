/*
 * Flags stored as a long; Expired and Corrupted can be set together, giving 3.
 */
using System;

namespace Jalderia.ObjectModel.Licensing
{
    [Serializable()]
    [Flags]
    public enum LicenseState : long
    {
        None = 0,
        Expired = 1,
        Corrupted = 2
    }
}

/*
 * Serializable outcome of a license set operation: Success is 0 and Error is 1.
 */
using System;

namespace Jalderia.ObjectModel.Licensing
{
    [Serializable()]
    public enum LicenseSetStatus
    {
        Success = 0,
        Error
    }
}

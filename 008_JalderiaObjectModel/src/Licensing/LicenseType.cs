/*
 * Serializable license kind: Full is 0 and PaymentDelay is 1.
 */
using System;

namespace Jalderia.ObjectModel.Licensing
{
    [Serializable()]
    public enum LicenseType
    {
        Full = 0,
        PaymentDelay
    }
}
